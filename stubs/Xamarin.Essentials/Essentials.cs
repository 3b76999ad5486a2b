// Stand-in for Xamarin.Essentials (its netstandard build throws on every device call): only the members 001/002 use, answered for a desktop.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { None = 1, Internet = 4 }

    public class ConnectivityChangedEventArgs : EventArgs { }

    /// <summary>Follows the shared switch that Plugin.Connectivity.CrossConnectivity.SetOffline flips.</summary>
    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => NetworkState.IsConnected ? NetworkAccess.Internet : NetworkAccess.None;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        internal static void Raise() => ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs());
    }

    /// <summary>Values kept in $QUASALIO_DATA/preferences.json (or LocalApplicationData/QuasaLio/preferences.json) so they last between runs.</summary>
    public static class Preferences
    {
        static readonly JsonStore store = new JsonStore("preferences.json");

        public static string Get(string key, string defaultValue) => store.Get(key, defaultValue);
        public static bool Get(string key, bool defaultValue) => store.Get(key, defaultValue);
        public static void Set(string key, string value) => store.Set(key, value);
    }

    public static class VersionTracking
    {
        static readonly JsonStore store = new JsonStore("versiontracking.json");
        static readonly Lazy<bool> firstForVersion = new Lazy<bool>(() =>
        {
            var version = AppInfo.PackageName + " " + AppInfo.VersionString;
            var seen = store.Get("versions", new List<string>());
            if (seen.Contains(version)) return false;
            seen.Add(version);
            store.Set("versions", seen);
            return true;
        });

        /// <summary>True in the first process that runs this name and version of the entry assembly (recorded in versiontracking.json beside the preferences).</summary>
        public static bool IsFirstLaunchForCurrentVersion => firstForVersion.Value;
    }

    public static class AppInfo
    {
        static Assembly Entry => Assembly.GetEntryAssembly();

        /// <summary>The entry assembly's name: there is no package here.</summary>
        public static string PackageName => Entry?.GetName().Name ?? "QuasaLio";

        internal static string VersionString => Entry?.GetName().Version?.ToString() ?? "1.0.0.0";
    }

    /// <summary>Not in the real package (it has DeviceInfo.Idiom); 002 asks for it, and a desktop is no tablet.</summary>
    public static class DeviceInfo
    {
        public static bool IsTablet => false;
    }

    public enum DisplayOrientation { Portrait = 1 }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(DisplayOrientation orientation) { Orientation = orientation; }
        public DisplayOrientation Orientation { get; }
    }

    public static class DeviceDisplay
    {
        /// <summary>Portrait, the layout of the phone the app was made for.</summary>
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(DisplayOrientation.Portrait);
    }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public List<string> To { get; set; } = new List<string>();
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            Request.Record($"Email.ComposeAsync to={string.Join(";", message?.To ?? new List<string>())} subject={message?.Subject}");
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number)) throw new ArgumentNullException(nameof(number));
            Request.Record("PhoneDialer.Open " + number);
        }
    }

    public static class Launcher
    {
        /// <summary>No other app is installed here, so nothing can be opened by URI scheme.</summary>
        public static Task<bool> CanOpenAsync(string uri)
        {
            Request.Record("Launcher.CanOpenAsync " + uri + " -> false");
            return Task.FromResult(false);
        }
    }

    public class FeatureNotSupportedException : NotSupportedException { }

    /// <summary>Android start-up hooks that MainActivity calls; the Android types are taken as object.</summary>
    public static class Platform
    {
        public static void Init(object activity, object bundle) { }
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, object grantResults) { }
    }
}
