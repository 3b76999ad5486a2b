/*
 * Opens a file the app has saved under its external files directory in another app that can view
 * it. It is registered as the Xamarin.Forms dependency for IAttachmentViewer. The path is built
 * from the external files root, a folder named after the app's label, and the attachment name. The
 * MIME type is chosen from the extension, and the file is handed out as a FileProvider content URI
 * in an ACTION_VIEW intent.
 */
using AndroidX.Core.Content;
using talrerio.im;
using System.IO;
using QuasaLio.Helpers;
using Android.Widget;
using Android.Content;
using AndroidX.Core.App;
using Android.Content.PM;
using System.Net.Http;
using Android.OS;
using Android.App;
using Uri = Android.Net.Uri;
using Toast = Android.Widget.Toast;
[assembly: Xamarin.Forms.Dependency(typeof(QuasaLio.Droid.Controls.AttachmentViewer))]
namespace QuasaLio.Droid.Controls
{
    public class AttachmentViewer : IAttachmentViewer
    {
        /// <summary>
        /// The folder under the external files directory is named after the app label, and the
        /// value is read once when the object is created.
        /// </summary>
        string logFileName = GetAppName(Android.App.Application.Context);

        /// <summary>
        /// Returns the app's display label. A LabelRes of 0 means the label was not given as a
        /// string resource, so the plain NonLocalizedLabel is used; otherwise the resource is
        /// looked up, which gives the localized text.
        /// </summary>
        public static string GetAppName(Context context)
        {
            var applicationInfo = context.ApplicationInfo;
            int stringId = applicationInfo.LabelRes;
            return stringId == 0 ? applicationInfo.NonLocalizedLabel.ToString() : context.GetString(stringId);
        }

        /// <summary>
        /// Resolves the attachment to &lt;external files&gt;/&lt;app label&gt;/&lt;name&gt;. If the
        /// storage permission is denied, it only requests the permission and opens nothing, so the
        /// caller must invoke it again once the permission is granted. A missing file also does
        /// nothing.
        /// </summary>
        public void openAttachment(string name, string title)
        {
            string filePath;
            
            filePath = Path.Combine(Android.App.Application.Context.GetExternalFilesDir("").AbsolutePath, logFileName);
            
            filePath = Path.Combine(filePath, name);

            if (ContextCompat.CheckSelfPermission(Xamarin.Forms.Forms.Context, Android.Manifest.Permission.WriteExternalStorage) == Permission.Denied)
            {
                // Request code 1 is what the activity's permission result callback receives.
                ActivityCompat.RequestPermissions(global::talrerio.im.Android.MainActivity.mainActivity, new string[] { Android.Manifest.Permission.WriteExternalStorage }, 1);
            }
            else
            {
                if (File.Exists(filePath))
                {                    
                    byte[] myBytes = File.ReadAllBytes(filePath);
                    File.WriteAllBytes(filePath, myBytes);
                    Java.IO.File file = new Java.IO.File(filePath);
                    file.SetReadable(true);

                    string imageMimeType = "";
                    // Each branch below tests the extension with Contains, and the first match
                    // wins. For example, ".docx" already contains ".doc", so it takes the Word
                    // branch, and ".xlsx" contains ".xls", so it takes the Excel branch.
                    string ex = Path.GetExtension(name);
                    if (ex.ToString().Contains(".doc") || ex.ToString().Contains(".docx"))
                    {
                        // Word document
                        imageMimeType = "application/msword";
                    }
                    else if (ex.ToString().Contains(".pdf"))
                    {
                        // PDF file
                        imageMimeType = "application/pdf";
                    }
                    else if (ex.ToString().Contains(".ppt") || ex.ToString().Contains(".pptx"))
                    {
                        // Powerpoint file
                        imageMimeType = "application/vnd.ms-powerpoint";
                    }
                    else if (ex.ToString().Contains(".xls") || ex.ToString().Contains(".xlsx"))
                    {
                        // Excel file
                        imageMimeType = "application/vnd.ms-excel";
                    }
                    else if (ex.ToString().Contains(".rtf"))
                    {
                        // RTF file
                        imageMimeType = "application/rtf";
                    }
                    else if (ex.ToString().Contains(".wav") || ex.ToString().Contains(".mp3"))
                    {
                        // WAV audio file
                        imageMimeType = "audio/x-wav";
                    }
                    else if (ex.ToString().Contains(".gif"))
                    {
                        // GIF file
                        imageMimeType = "image/gif";
                    }
                    else if (ex.ToString().Contains(".jpg") || ex.ToString().Contains(".jpeg") || ex.ToString().Contains(".png"))
                    {
                        // JPG file
                        imageMimeType = "image/jpeg";
                    }
                    else if (ex.ToString().Contains(".txt"))
                    {
                        // Text file
                        imageMimeType = "text/plain";
                    }
                    else if (ex.ToString().Contains(".3gp") || ex.ToString().Contains(".mpg") || ex.ToString().Contains(".mpeg") || ex.ToString().Contains(".mpe") || ex.ToString().Contains(".mp4") || ex.ToString().Contains(".avi"))
                    {
                        // Video files
                        imageMimeType = "video/*";
                    }
                    else if (ex.ToString().Contains(".zip") || ex.ToString().Contains(".rar"))
                    {
                        // Zip archive
                        imageMimeType = "application/zip";
                    }
                    else
                    {
                        // An unknown extension falls back to a wildcard type, so the system
                        // chooser lists any app that accepts a generic view intent.
                        imageMimeType = "*/*";
                    }

                    try
                    {
                        // The authority is the package name plus ".fileprovider", and it must
                        // match a FileProvider declared in the manifest, or GetUriForFile throws.
                        // That exception is caught below and shown as the same toast.
                        Uri path = FileProvider.GetUriForFile(Xamarin.Forms.Forms.Context, Xamarin.Forms.Forms.Context.PackageName + ".fileprovider", file);
                        Intent intent = new Intent(Intent.ActionView);
                        intent.SetDataAndType(path, imageMimeType);
                        // GrantReadUriPermission lets the receiving app read the content URI.
                        // NewTask is needed because the activity is started from a context rather
                        // than from a foreground activity.
                        intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.NewDocument | ActivityFlags.GrantReadUriPermission);
                        Xamarin.Forms.Forms.Context.StartActivity(intent);
                    }
                    catch (System.Exception)
                    {
                        // This toast is shown for every exception in the block, not just when no
                        // activity can handle the intent.
                        Toast.MakeText(Xamarin.Forms.Forms.Context, "Can't open the file. No Application available", ToastLength.Short).Show();
                    }
                }
            }
        }
    }
}
