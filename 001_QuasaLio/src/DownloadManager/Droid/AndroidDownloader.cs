/*
 * Downloads a file from a URL into a folder named after the app's label under the app's external
 * files directory, and reports the outcome through OnFileDownloaded. DownloadFile first checks
 * that external storage is mounted and, on API 23 and later, that write permission is granted. If
 * permission is missing, it parks itself in MainActivity.androidDownloader and requests permission
 * with request code 1; MainActivity's permission callback later calls downLoadFile with the stored
 * Url and FileName. downLoadFile shows the shared loader and starts an asynchronous WebClient
 * download whose completion is handled by Completed. iFFileExists looks in the same folder.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content;
using System.Net;
using System;
using System.IO;
using Xamarin.Forms;
using Android;
using AndroidX.Core.Content;
using Android.Content.PM;
using Java.IO;
using AndroidX.Core.App;
using talrerio.im.Droid;
using talrerio.im.Android;
using talrerio.im.Controls;

[assembly: Xamarin.Forms.Dependency(typeof(DownloadManager.Droid.AndroidDownloader))]
namespace DownloadManager.Droid
{
    public class AndroidDownloader : IDownloader
    {
        /// <summary>
        /// Evaluated when the instance is created, so the target folder name is the app's label as
        /// it is at that moment.
        /// </summary>
        private string logFileName = GetAppName(global::Android.App.Application.Context);

        /// <summary>
        /// FileName and Url are kept on the instance so that MainActivity can resume the download
        /// after the permission grant, and so that Completed can name the file.
        /// </summary>
        public string FileName;

        public string Url;
        /// <summary>
        /// Raised with false when starting the download throws or the download ends with an error,
        /// and with true otherwise; no event is raised when storage is missing or permission must
        /// first be requested.
        /// </summary>
        public event EventHandler<DownloadEventArgs> OnFileDownloaded;
        public void DownloadFile(string url, string fileName)
        {
            FileName = fileName;
            Url = url;

            if (Android.OS.Environment.ExternalStorageState.Equals(Android.OS.Environment.MediaMounted) == false)
            {
                Toast.MakeText(Forms.Context, @"No external storage located in this device", ToastLength.Short).Show();
                return;
            }
            // Runtime permissions only exist from API 23 on; older versions download straight
            // away.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
            {

                if (ContextCompat.CheckSelfPermission(Forms.Context, Manifest.Permission.WriteExternalStorage)
                    != (int)Permission.Granted)
                {
                    // The literal request code 1 matches
                    // MainActivity.AttachmentsFileStorageRequestCode, which is how the callback
                    // knows to resume this pending download.
                    MainActivity.androidDownloader = this;
                    ActivityCompat.RequestPermissions((Activity)MainActivity.mainActivity, new String[] { Manifest.Permission.WriteExternalStorage }, 1);
                    return;
                }
                downLoadFile(url, fileName);
            }
            else
            {
                downLoadFile(url, fileName);
            }

        }

        /// <summary>
        /// LabelRes is 0 when the label was given as literal text, so the non-localized label is
        /// used; otherwise the string resource is resolved.
        /// </summary>
        public static string GetAppName(Context context)
        {
            ApplicationInfo applicationInfo = context.ApplicationInfo;
            int stringId = applicationInfo.LabelRes;
            return stringId == 0 ?
                applicationInfo.NonLocalizedLabel.ToString() :
                context.GetString(stringId);
        }
        public void downLoadFile(string url, string fileName)
        {
            // Target folder is <external files dir>/<app label>; Mkdirs also creates any missing
            // parent folders.
            Java.IO.File f = new Java.IO.File(global::Android.App.Application.Context.GetExternalFilesDir("").AbsolutePath, logFileName);
            if (f.Exists() == false)
                f.Mkdirs();
            try
            {
                AppLoaderViewModel.Instance.LoaderVisibility = true;
                AppLoaderViewModel.Instance.LoadingLabelText = "Downloading Attachment";
                var webClient = new WebClient();
                webClient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(Completed);
                // DownloadFileAsync returns at once, so the catch below only sees failures in
                // starting the download, such as a malformed URL; failures during transfer arrive
                // in Completed.
                webClient.DownloadFileAsync(new Uri(url), System.IO.Path.Combine(f.ToString(), fileName));


            }
            catch (Exception ex)
            {
                if (OnFileDownloaded != null)
                {
                    OnFileDownloaded(this, new DownloadEventArgs(false, fileName));
                }
            }

        }

        /// <summary>
        /// Reports the FileName field, which is the name given to the most recent DownloadFile call
        /// on this instance.
        /// </summary>
        void Completed(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                if (OnFileDownloaded != null)
                {
                    OnFileDownloaded(this, new DownloadEventArgs(false, FileName));
                }
            }
            else
            {
                if (OnFileDownloaded != null)
                {
                    OnFileDownloaded(this, new DownloadEventArgs(true, FileName));
                }
            }
        }

        /// <summary>
        /// Builds the same folder path as downLoadFile, so it answers whether a download with that
        /// name has already been saved.
        /// </summary>
        public bool iFFileExists(string filename)
        {
            string folderpath = System.IO.Path.Combine(global::Android.App.Application.Context.GetExternalFilesDir("").AbsolutePath, logFileName);
            return System.IO.File.Exists(System.IO.Path.Combine(folderpath, filename));
        }
    }
}
