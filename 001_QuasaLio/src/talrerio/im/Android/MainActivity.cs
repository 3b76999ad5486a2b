/*
 * Main Xamarin.Forms activity. On creation it initializes the popup, permission, Essentials,
 * Forms, image and background plugins, asks for storage permission, copies the bundled SQLite file
 * and loads the Forms App. It publishes itself in the static mainActivity so other classes, such
 * as AndroidDownloader, can request permissions through it. The static androidDownloader and
 * fileHelper hold work that OnRequestPermissionsResult resumes according to the request code.
 * Barcode scan results arriving in OnActivityResult are raised as OnScanSuccess. Unhandled
 * exceptions from the AppDomain and the TaskScheduler are written to Fatal.log, which
 * DisplayCrashReport shows in debug builds.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Com.Google.Zxing.Integration.Android;
using Xamarin.Forms;
using talrerio.im.Droid;
using talrerio.im.Helpers;
using Xamarin.Forms.Platform.Android;
using System.IO;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Android;
using DownloadManager.Droid;
using Plugin.CurrentActivity;
using Matcha.BackgroundService.Droid;
using System.Diagnostics;
using Matcha.BackgroundService;
using System.Threading.Tasks;
using talrerio.im.DM;
using talrerio.im.Android.Controls;
using talrerio.im.Utility;
using Plugin.Permissions;
using Xamarin.Essentials;
using talrerio.im.Controls;
using QuasaLio.Droid;

namespace talrerio.im.Android
{
    [Activity(Label = "QuasaLio", Icon = "@drawable/icon", RoundIcon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = false, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, Exported = true)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        private QuasaLio.Droid.LocalNotificationService localNotificationService = new QuasaLio.Droid.LocalNotificationService();
        public int NotificatioId = 1000;
        /// <summary>
        /// Request codes dispatched in OnRequestPermissionsResult; AndroidDownloader passes the
        /// literal 1, which must match AttachmentsFileStorageRequestCode.
        /// </summary>
        public const int LogFileStorageRequestCode = 2;
        public const int AttachmentsFileStorageRequestCode = 1;
        public static MainActivity mainActivity;
        /// <summary>
        /// Pending work resumed after a grant: the downloader's stored Url and FileName, or the
        /// helper's log text.
        /// </summary>
        public static AndroidDownloader androidDownloader;
        public static QuasaLio.Droid.FileHelper fileHelper;
        /// <summary>
        /// Checked together with IntentIntegrator.RequestCode to decide whether OnActivityResult
        /// handles a scan result itself.
        /// </summary>
        public const int CUSTOMIZED_REQUEST_CODE = 0x0000ffff;
        public static bool camPosition;
        public OptionSearchPage OptionSearch;
        /// <summary>
        /// Explicit accessors lock on the instance so that concurrent subscriptions and removals
        /// don't overwrite each other's handler lists.
        /// </summary>
        private EventHandler<string> _OnScanSuccess;
        public event EventHandler<string> OnScanSuccess
        {
            add
            {
                lock (this)
                {
                    this._OnScanSuccess += value;
                }
            }
            remove
            {
                lock (this)
                {
                    // Removes only the handler passed in; other subscribers stay attached.
                    this._OnScanSuccess -= value;
                }
            }
        }

        public ItemSearchPage ItemSearch;
        public ReceiveSearchPage ReceiveSearch;
        protected override void OnCreate(Bundle bundle)
        {
            // Layout resources must be set before base.OnCreate so that Forms uses them for the
            // tab bar and toolbar.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
            mainActivity = this;
            // Forces light mode before the base activity is created.
            AndroidX.AppCompat.App.AppCompatDelegate.DefaultNightMode = AndroidX.AppCompat.App.AppCompatDelegate.ModeNightNo;
            base.OnCreate(bundle);
            Rg.Plugins.Popup.Popup.Init(this);
            mainActivity = this;
            //Initializing this in mainActivity.onCreate();  
            CrossCurrentActivity.Current.Activity = this;
            CrossCurrentActivity.Current.Init(this, bundle);
            // Both handlers write Fatal.log through LogUnhandledException.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;
            Xamarin.Essentials.Platform.Init(this, bundle);
            Xamarin.Forms.Forms.Init(this, bundle);
            HyperLink.FormsPlugin.Droid.HyperLinkRenderer.Init();
            // The permission dialog answers asynchronously, so startup continues without waiting
            // for it.
            isStoragePermissionGranted();
            FFImageLoading.Forms.Droid.CachedImageRenderer.Init(true);
            BackgroundAggregator.Init(this);
            // Runs before LoadApplication, so the copy is attempted before the Forms App is
            // constructed.
            CopySqliteFileToSharedFolder();
            
            LoadApplication(new App());
        }
        

        /// <summary>
        /// IN explicit mode of intent, we need to manually handle notification click
        /// </summary>
        /// <param name="intent"></param>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // Replaces the activity's Intent so later reads of Intent see the newest one.
            Intent = intent;
            NotificationClickedOn(intent);
        }
        private void NotificationClickedOn(Intent intent)
        {

        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        //WdRef - https://stackoverflow.com/questions/45302181/xamarin-checking-application-state-if-its-on-background-or-killed
        protected override void OnResume()
        {
            base.OnResume();
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (ConfigurationManager.Instance.Configuration.UserDetails == null || string.IsNullOrEmpty(ConfigurationManager.Instance.Configuration.InvLocIDs))
            {
                System.Console.WriteLine("Notification >> User session does not exist.");
                return;
            }
        }

        //WdRef - https://developer.android.com/training/permissions/requesting.html

        public void isStoragePermissionGranted()
        {
            // Only API 23 and later need a runtime permission request.
            if ((int)global::Android.OS.Build.VERSION.SdkInt >= 23)
            {

                if (CheckSelfPermission(Manifest.Permission.WriteExternalStorage)
                        != (int)Permission.Granted)
                {
                    ActivityCompat.RequestPermissions(this, new String[] { Manifest.Permission.WriteExternalStorage }, LogFileStorageRequestCode);
                }
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            try
            {
                // Forwarded to Plugin.Permissions first; anything it throws is printed and not
                // rethrown, so the switch below still runs.
                PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.StackTrace);
            }
            switch (requestCode)
            {
                case AttachmentsFileStorageRequestCode:
                    // A pending download resumes only if the first result is a grant; on denial,
                    // nothing runs and no download event is raised.
                    if ((grantResults.Length > 0) && (grantResults[0] == Permission.Granted))
                    {
                        if (androidDownloader != null)
                            androidDownloader.downLoadFile(androidDownloader.Url, androidDownloader.FileName);
                    }
                    break;
                case LogFileStorageRequestCode:
                    if ((grantResults.Length > 0) && (grantResults[0] == Permission.Granted))
                    {
                        // Writes the pending log text held in FileHelper.LogText once storage
                        // permission is granted.
                        if (fileHelper != null)
                            fileHelper.WriteLogs(QuasaLio.Droid.FileHelper.LogText);
                    }
                    break;
                case 101:
                    break;
            }

            // Also forwarded to Xamarin.Essentials and the base class, whatever the request code.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }


        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode,
            Intent data)
        {
            // Only the two scanner request codes are handled here; everything else goes to the
            // base class.
            if (requestCode != CUSTOMIZED_REQUEST_CODE && requestCode != IntentIntegrator.RequestCode)
            {
                base.OnActivityResult(requestCode, resultCode, data);
                return;
            }
            if (requestCode == CUSTOMIZED_REQUEST_CODE)
            {
                Toast.MakeText(this, "REQUEST_CODE = " + requestCode, ToastLength.Long).Show();
            }

            IntentIntegrator.ParseActivityResult(requestCode, data);
            // The event is raised only for an OK result whose extras contain SCAN_RESULT, and it
            // carries the scanned string.
            if (resultCode == Result.Ok && data != null && data.Extras.ContainsKey("SCAN_RESULT"))
            {
                _OnScanSuccess?.Invoke(this, data.GetStringExtra("SCAN_RESULT"));
            }
        }

        private void CopySqliteFileToSharedFolder()
        {
            try
            {
                // Opens the talrerio.db asset; any failure here is swallowed, so startup continues
                // without the copy.
                using (BinaryReader br = new BinaryReader(global::Android.App.Application.Context.Assets.Open(Path.GetFileName("talrerio.db"))))
                {
                    EvleLio.Utils.SharedCodeUtils.CopySqliteFileToSharedFolder(br, "");
                }
            }
            catch (Exception ex)
            {
            }
        }

        private static void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs unobservedTaskExceptionEventArgs)
        {
            // Wraps the original exception in one whose message names the handler that caught it.
            LogUnhandledException(new Exception(nameof(TaskSchedulerOnUnobservedTaskException), unobservedTaskExceptionEventArgs.Exception));
        }

        private static void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            LogUnhandledException(new Exception(nameof(CurrentDomainOnUnhandledException), unhandledExceptionEventArgs.ExceptionObject as Exception));
        }

        internal static void LogUnhandledException(Exception exception)
        {
            try
            {
                // WriteAllText replaces the file, so Fatal.log holds only the latest crash,
                // stamped with UTC time; any failure while logging is suppressed.
                var path = System.IO.Path.Combine(global::Android.App.Application.Context.GetExternalFilesDir(string.Empty).AbsolutePath, "Fatal.log");
                var errorMessage = String.Format("Time: {0}\r\nError: Unhanded Exception\r\n{1}", DateTime.UtcNow, exception);
                File.WriteAllText(path, errorMessage);
            }
            catch
            {
                // just suppress any error logging exceptions
            }
        }

        /// <summary>
        /// Same rule as AndroidDownloader.GetAppName: a literal label when LabelRes is 0, otherwise
        /// the resolved string resource.
        /// </summary>
        public static string GetAppName(Context context)
        {
            ApplicationInfo applicationInfo = context.ApplicationInfo;
            int stringId = applicationInfo.LabelRes;
            return stringId == 0 ?
                applicationInfo.NonLocalizedLabel.ToString() :
                context.GetString(stringId);
        }

        /// <summary>
        /// Conditional("DEBUG") removes calls to this method from non-debug builds; it shows
        /// Fatal.log in a dialog whose Clear button deletes the file.
        /// </summary>
        [Conditional("DEBUG")]
        private void DisplayCrashReport()
        {
            var directory = global::Android.App.Application.Context.GetExternalFilesDir(string.Empty).AbsolutePath;
            var errorFilePath = System.IO.Path.Combine(directory, "Fatal.log");

            if (!File.Exists(errorFilePath))
            {
                return;
            }

            var errorText = File.ReadAllText(errorFilePath);
            new AlertDialog.Builder(this)
                .SetPositiveButton("Clear", (sender, args) =>
                {
                    File.Delete(errorFilePath);
                })
                .SetNegativeButton("Close", (sender, args) =>
                {
                    // User pressed Close.
                })
                .SetMessage(errorText)
                .SetTitle("Crash Report")
                .Show();
        }
    }

}
