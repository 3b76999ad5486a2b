/*
 * Supplies the Android side of the shared file service: file locations, logging, copying and
 * deleting, zipping a folder, checking whether another package is installed, and closing the main
 * activity. The database file is kept in the personal folder, while the log and other files are
 * kept in the app-specific external files directory. Logging appends to the log file when it
 * exists, and otherwise creates it with createFile. On API 23 to 28 both logging paths depend on
 * the write-external-storage permission, and a missing file with that permission denied starts a
 * request through MainActivity, which is handed this instance. Error formats an exception's top
 * stack frame and sends the result to WriteLogs.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Android.Widget;
using ICSharpCode.SharpZipLib.Zip;
using talrerio.im.Droid;
using QuasaLio.Droid;
using EvleLio.Utils;
using Plugin.CurrentActivity;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

[assembly: Xamarin.Forms.Dependency(typeof(FileHelper))]

namespace QuasaLio.Droid
{
    public class FileHelper : IFileHelper
    {
        private string logFileName = GetAppName(Application.Context);
        /// <summary>
        /// Set by ReadDatabaseFile from the shared utilities; when it is non-empty, IsAppAvailable
        /// can succeed without package info.
        /// </summary>
        public static string DatabasePath = "";
       
        private PackageInfo package;
        private Context context;
        private string packageName;
       
        
        /// <summary>
        /// Holds the last message passed to WriteLogs, whether or not that message was written to
        /// the file.
        /// </summary>
        public static string LogText="";

        /// <summary>
        /// Built from the app label in a static initializer, so every instance shares one log file
        /// name, computed once when the type is initialized.
        /// </summary>
        private static string LogFileName = GetAppName(Application.Context) + "Logs.txt";
       
     
        private static string DirectoryName = "";

        public FileHelper()
        {
        }

        /// <summary>
        /// Picks the folder by file name: only the database name maps to the personal folder, and
        /// every other name, the log file's included, goes to the app-specific external files
        /// directory.
        /// </summary>
        private string GetLocalFilePath(string fileName)
        {
            string path;

            if (fileName.Equals("TalreRioSQLite.db"))
            {
                path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            }
            else
            {
                var context = Application.Context;
                var externalFilePath = context.GetExternalFilesDir(DirectoryName).AbsolutePath;
                path = externalFilePath;
            }
            System.Console.WriteLine("PATH: " + path);

            return System.IO.Path.Combine(path, fileName);
        }

        public string GetDatabaseFilePath()
        {
            return GetLocalFilePath("TalreRioSQLite.db");
        }

        public string GetLoggerFilePath()
        {
            return GetLocalFilePath(LogFileName);
        }

        public static string GetAppName(Context context)
        {
            ApplicationInfo appInfo = context.ApplicationInfo;
            int stringId = appInfo.LabelRes;
            // Returns the label resource when one is set; a LabelRes of 0 means there is none, so
            // the non-localized label text is used instead.
            return stringId == 0 ? appInfo.NonLocalizedLabel.ToString() : context.GetString(stringId);
        }

        public bool FileExists(string path)
        {
            return System.IO.File.Exists(path);
        }

        public void CopyFiles(string sourcePath, string destinationPath)
        {
            // The true argument overwrites an existing destination file instead of throwing.
            File.Copy(sourcePath, destinationPath, true);
        }

        public void DeleteFile(string path)
        {
            if (FileExists(path))
            {
                // On API 23 and later a denied write permission stops the delete: MainActivity
                // receives this instance, a request with code 2 is started, and the file stays in
                // place for this call.
                if ((int)Build.VERSION.SdkInt >= 23)
                {
                    if (ContextCompat.CheckSelfPermission(Xamarin.Forms.Forms.Context, Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Denied)
                    {
                        talrerio.im.Android.MainActivity.fileHelper = this;
                        ActivityCompat.RequestPermissions(talrerio.im.Android.MainActivity.mainActivity, new String[] {
                             Manifest.Permission.WriteExternalStorage
                     }, 2);
                        return;
                    }
                }
                var externalFilesDir = Android.OS.Environment.ExternalStorageDirectory;
                Java.IO.File myDir = new Java.IO.File(externalFilesDir, DirectoryName);
               
               File.Delete(path);
            }
        }

        /// <summary>
        /// Looks under the app-specific external directory, the same place createFile writes
        /// the log file.
        /// </summary>
        public static void DeleteFileOnAppStarts()
        {
            var externalFilePath = Application.Context.GetExternalFilesDir(DirectoryName);
            Java.IO.File myDir = new Java.IO.File(externalFilePath, DirectoryName);
            string dataPath = Path.Combine(myDir + "", LogFileName);
            // Deletes only when both the directory and the log file exist, so a first start with
            // neither present does nothing.
            if (myDir.Exists())
            {
                if (File.Exists(dataPath))
                {
                    File.Delete(dataPath);
                }
            }
        }

        public static void writeFileOnPermissionGuaranted()
        {
        }

        public static void createFile(string message)
        {
            // Writes only when external storage is mounted. File.Create truncates any existing
            // file, so the log ends up holding only this message and a newline.
            if (string.Equals(Android.OS.Environment.MediaMounted, Android.OS.Environment.ExternalStorageState))
            {
                var appContext = Application.Context;
                Java.IO.File myDir = appContext.GetExternalFilesDir(DirectoryName);
                // Concatenating with an empty string turns the Java file into its path string so
                // that Path.Combine can take it.
                string dataPath = Path.Combine(myDir + "", LogFileName);
                if (!myDir.Exists())
                {
                    myDir.Mkdirs();
                }

                using (System.IO.FileStream file1 = System.IO.File.Create(dataPath))
                {
                    byte[] resourceBytes = new System.Text.UTF8Encoding(true).GetBytes(message + System.Environment.NewLine);
                    file1.Write(resourceBytes, 0, resourceBytes.Length);
                }
            }
        }

        public void writeLogInFile(string log)
        {
            // Append mode creates the file when needed and writes at its end; FileShare.None makes
            // any other attempt to open the log fail until this write is done.
            using (FileStream fs = File.Open(GetLoggerFilePath(), FileMode.Append, FileAccess.Write, FileShare.None))
            {
                byte[] resourceBytes = new UTF8Encoding(true).GetBytes(log + System.Environment.NewLine);
                fs.Write(resourceBytes, 0, resourceBytes.Length);
                Console.BackgroundColor = ConsoleColor.Blue;
                Console.ForegroundColor = ConsoleColor.White;
            }
        }

        void IFileHelper.writeLogs(string log) => WriteLogs(log);
        public void WriteLogs(string log)
        {            
            LogText = log;

            // Messages containing the task-cancelled marker are skipped entirely and never reach
            // the file.
            if (!log.Contains("TaskCanceledException Exception"))
            {
                // An existing log is appended to; a missing one is created by createFile, with
                // this message as its first line.
                if (this.FileExists(GetLoggerFilePath()))
                {
                    if ((int)Android.OS.Build.VERSION.SdkInt >= 23 && Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.Q)
                    {
                        // When the permission is not granted on API 23 to 28 the message is
                        // dropped without a request being made.
                        if (ContextCompat.CheckSelfPermission(Xamarin.Forms.Forms.Context, Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Granted)
                        {
                            writeLogInFile(log);
                        }
                    }
                    else
                    {
                        writeLogInFile(log);
                    }
                }
                else
                {
                    if ((int)Android.OS.Build.VERSION.SdkInt >= 23 && Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.Q)
                    {
                        // Missing file on API 23 to 28 with the permission denied: this message is
                        // not written, MainActivity keeps this instance, and request code 2 is
                        // sent.
                        if (ContextCompat.CheckSelfPermission(Xamarin.Forms.Forms.Context, Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Denied)
                        {
                            talrerio.im.Android.MainActivity.fileHelper = this;
                            ActivityCompat.RequestPermissions(talrerio.im.Android.MainActivity.mainActivity, new String[] {
                                      Manifest.Permission.WriteExternalStorage
                          }, 2);
                        }
                        else
                        {
                            createFile(log);
                        }
                    }
                    else
                    {
                        createFile(log);
                    }
                }
            }
        }

        /// <summary>
        /// Function to print file name, line no, function name
        /// </summary>
        /// <param name="e"></param>
        public void Error(Exception e)
        {
            // Frame 0 is the method where the exception was thrown; passing true captures file and
            // line only when debug symbols exist, otherwise the file name is null and the line is
            // 0.
            StackTrace stackTrace = new StackTrace(e, true);
            StackFrame st = stackTrace.GetFrame(0);

            int line = st.GetFileLineNumber();
            string fileName = st.GetFileName();
            var callingMethodName = st.GetMethod();
            // Six placeholders in order: the local time, the word Exception, the file name, the
            // line, the method and the exception message.
            string message = string.Format("{0} \t{1} File Name \t{2} Line Number ---> \t{3} Function name ---> \t{4} Function name --->\t{5}",
                  DateTime.Now.ToString("MM/dd/yyyy h:mm tt"), "Exception", fileName, line, callingMethodName, e.Message);
            System.Console.WriteLine("TalreRio: " + message);

            WriteLogs("TalreRio: " + message);
        }

        public bool IsAppAvailable(string packageName)
        {
            try
            {
                // Both fields are reset first, so a failed lookup cannot return a result left over
                // from an earlier call.
                this.packageName = packageName;
                package = null;
                context = null;
                package = talrerio.im.Android.MainActivity.mainActivity?.PackageManager.GetPackageInfo(this.packageName, PackageInfoFlags.Activities);
                context = talrerio.im.Android.MainActivity.mainActivity?.CreatePackageContext(this.packageName, PackageContextFlags.IncludeCode);
            }
            catch (PackageManager.NameNotFoundException ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
            // A package context is always required; a known database path or found package info
            // then decides. With an empty path, package info found and a context created, the
            // result is true.
            return (!string.IsNullOrEmpty(DatabasePath) || package != null) && context != null;
        }

        public string ReadDatabaseFile()
        {
            try
            {
                // Any exception while reading the shared path leaves DatabasePath unchanged and
                // returns an empty string.
                DatabasePath = SharedCodeUtils.Instance.DatabasePath;
                return DatabasePath;
            }
            catch (Exception readExcep)
            {
            }
            return string.Empty;
        }

        public void CloseApp()
        {
            talrerio.im.Android.MainActivity.mainActivity?.Finish();
        }

        public string GetUserAccessiblePath()
        {
            var context = Application.Context;
            var externalFilePath = context.GetExternalFilesDir(DirectoryName).AbsolutePath;
            return externalFilePath;
        }

        public void CreateFile(string filePath, string message)
        {
            // Works like createFile but writes to the caller's path; the directory check covers
            // only the external files directory, not the parent folder of filePath.
            if (string.Equals(Android.OS.Environment.MediaMounted, Android.OS.Environment.ExternalStorageState))
            {
                var appContext = Application.Context;
                Java.IO.File myDir = appContext.GetExternalFilesDir(DirectoryName);

                if (!myDir.Exists())
                {
                    myDir.Mkdirs();
                }

                using (System.IO.FileStream file1 = System.IO.File.Create(filePath))
                {
                    byte[] resourceBytes = new System.Text.UTF8Encoding(true).GetBytes(message + System.Environment.NewLine);
                    file1.Write(resourceBytes, 0, resourceBytes.Length);
                }
            }
        }

        public bool CompressFolder(string folderPath, string zipFileName)
        {
            try
            {
                string compressFilePath = folderPath;
                compressFilePath = System.IO.Path.Combine(compressFilePath, zipFileName);
                // Removes an old zip first; the zip itself is left out of the GetFiles list
                // below so it is never zipped into itself.
                if (FileExists(compressFilePath))
                {
                    DeleteFile(compressFilePath);
                }

                // GetFiles lists only the folder's top-level files, so subfolders and their
                // contents are not added to the zip.
                string[] filenames = Directory.GetFiles(folderPath).Where(f => Path.GetFileName(f) != Path.GetFileName(compressFilePath)).ToArray();
                using (var s = new ZipOutputStream(File.Create(compressFilePath)))
                {
                    s.SetLevel(9); // 0-9, 9 being the highest compression    
                    byte[] buffer = new byte[4096];

                    foreach (string file in filenames)
                    {
                        // Each entry is named by the bare file name, so the archive has a flat
                        // layout and every entry is stamped with the current UTC time.
                        var entry = new ZipEntry(Path.GetFileName(file));
                        entry.DateTime = DateTime.UtcNow;
                        s.PutNextEntry(entry);

                        using (FileStream fs = File.OpenRead(file))
                        {
                            int sourceBytes;
                            // Copies in 4096-byte chunks; the loop ends after a read returns 0,
                            // and the final Write of zero bytes adds nothing.
                            do
                            {
                                sourceBytes = fs.Read(buffer, 0, buffer.Length);
                                s.Write(buffer, 0, sourceBytes);
                            } while (sourceBytes > 0);
                        }
                    }
                    s.Finish();
                    s.Close();
                }
                return true;
            }
            catch(Exception exp)
            {
                // Any failure, such as a missing folder or a locked file, returns false without
                // logging anything.
                return false;
            }
        }
    }
}
