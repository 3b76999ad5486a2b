using System;
using Android.Content.PM;
using QuasaLio.Helpers;

[assembly: Xamarin.Forms.Dependency(typeof(QuasaLio.Droid.AppInformation))]
namespace QuasaLio.Droid
{
    ///<Summary>
    /// AppInformation provides access to information about the App such as version, name, and other information specific to the
    /// device on which the app is running.
    ///</Summary>
    class AppInformation : IAppInformation
    {
        ///<Summary>
        /// Retrieves the version of the App.
        ///</Summary>
        ///<Return>The version of the App.</Return>
        public string GetVersion()
        {
            var context = Android.App.Application.Context;
            // Flag 0 requests the basic package info only; this throws if the package is not
            // found.
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
        }

        ///<Summary>
        /// Retrieves the build number of the App.
        ///</Summary>
        ///<Return>The build number of the App.</Return>
        public int GetBuild()
        {
            var context = Android.App.Application.Context;
            // VersionCode is the older 32-bit version code, cast to int.
            return (int)context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionCode;
        }

        ///<Summary>
        /// Retrieves the name of the App.
        ///</Summary>
        ///<Return>The name of the App.</Return>
        string IAppInformation.GetName()
        {
            var packageName = Android.App.Application.Context.PackageName;
            // For example "com.example.app" splits into three parts, and part [1] is "example".
            var packageNameParts = packageName.Split('.');

            if (packageNameParts.Length > 1)
            {
                // assume that the second section of package name is name of the app
                return packageNameParts[1];
            }

            // A package name with no dot gives an empty string.
            return "";
        }

        ///<Summary>
        /// Retrieves the current system version of the operating system.
        ///</Summary>
        ///<Return>The current system version.</Return>
        string IAppInformation.GetSystemVersionName()
        {
            // Returns the API level as a number string, e.g. "31", not a release name like "12".
            return ((int)global::Android.OS.Build.VERSION.SdkInt).ToString();
        }

        ///<Summary>
        /// Retrieve the current system version model of the operating system.
        ///</Summary>
        ///<Return>The current system version model.</Return>
        string IAppInformation.GetSystemVersionModel()
        {
            return global::Android.OS.Build.Model;
        }

        string IAppInformation.GetDeviceHardwareName()
        {
            // A device with no phone radio (PhoneType.None) is reported as "Tablet"; any other
            // phone type is reported as "Mobile".
            var telephonyManager = (Android.Telephony.TelephonyManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.TelephonyService);
            switch (telephonyManager.PhoneType)
            {
                case Android.Telephony.PhoneType.None:
                    return "Tablet";
                default:
                    return "Mobile";
            }
        }

        public string GetDeviceName()
        {
            var manufacturer = Android.OS.Build.Manufacturer;
            var model = Android.OS.Build.Model;
            // Joins the two with one space, e.g. "Google Pixel 6".
            var deviceName = $"{manufacturer} {model}";
            return deviceName;
        }
    }
}
