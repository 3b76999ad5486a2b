/*
 * Saves byte arrays into folders under the personal folder, deletes those folders, and writes
 * downscaled copies of images. ResizeImage does nothing when the target already exists or the
 * source is missing. When the image already fits within about ten percent of the limits it is
 * copied unchanged; otherwise it is scaled by one factor and saved as PNG or JPEG depending on the
 * target's name.
 */
using System;
using System.IO;
using Android.Graphics;
using QuasaLio.BusinessLayer.Helpers;
using EvleLio.Utils;

[assembly: Xamarin.Forms.Dependency(typeof(QuasaLio.Droid.Helpers.FileUtility))]
namespace QuasaLio.Droid.Helpers
{
    public class FileUtility:IFileUtility
    {
        private string logFileName = DownloadManager.Droid.AndroidDownloader.GetAppName(global::Android.App.Application.Context);
       
        /// <summary>
        /// Creates the folder when needed and returns the full path of the written file, or null
        /// when the write throws, in which case the error is only printed.
        /// </summary>
        public string SaveFile(string folderName, string fileName, byte[] imageStream)
        {
            string filePath = null;
            string myDocumentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            string mydirectory = System.IO.Path.Combine(myDocumentsPath, folderName);
            if (!Directory.Exists(mydirectory))
            {
                Directory.CreateDirectory(mydirectory);
            }
            string localFilename = System.IO.Path.Combine(mydirectory, fileName);
            try
            {
                File.WriteAllBytes(localFilename, imageStream);
                filePath = localFilename;
            }
            catch(Exception exp)
            {
                Common.PrintMessage("Android>>FileUtility>>SaveFile: "+ exp.Message);
            }
            return filePath;
        }
        
        /// <summary>
        /// The recursive delete removes the folder with everything in it; a folder that does not
        /// exist is left alone.
        /// </summary>
        public void DeleteDirectory(string folderName)
        {
            string myDocumentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            string mydirectory = System.IO.Path.Combine(myDocumentsPath, folderName);
            if (Directory.Exists(mydirectory))
            {
                Directory.Delete(mydirectory,true);
            }
        }

        public void ResizeImage(string sourceFile, string targetFile, float maxWidth, float maxHeight)
        {
            if (!File.Exists(targetFile))
            {
                if (File.Exists(sourceFile))
                {
                    // With InJustDecodeBounds false the whole bitmap is decoded into memory, not
                    // only its size.
                    var options = new Android.Graphics.BitmapFactory.Options()
                    {
                        InJustDecodeBounds = false,
                        InPurgeable = true
                    };

                    using (var originalImage = BitmapFactory.DecodeFile(sourceFile, options))
                    {
                        if (originalImage != null)
                        {
                            // Each ratio divides a limit by the matching dimension, for example
                            // 800 over a width of 1600 gives 0.5 and 600 over a height of 1200
                            // gives 0.5, so scale 0.5.
                            var widthRatio = maxWidth / (double)originalImage.GetBitmapInfo().Width;
                            var heightRatio = maxHeight / (double)originalImage.GetBitmapInfo().Height;

                            // Taking the smaller ratio keeps the aspect ratio while fitting both
                            // limits; widthRatio 0.5 and heightRatio 0.8 give 0.5.
                            var scale2 = Math.Min(widthRatio, heightRatio);
                            var destDirectory = System.IO.Path.GetDirectoryName(targetFile);
                            if (!Directory.Exists(destDirectory))
                            {
                                Directory.CreateDirectory(destDirectory);
                            }

                            // A scale above 0.9 means shrinking would save less than ten percent,
                            // so the source is copied as is; this also covers images smaller than
                            // the limits, which are never enlarged.
                            if (scale2 > 0.9)
                            {
                                File.Copy(sourceFile, targetFile);
                            }
                            else
                            {
                                // Sizes are truncated to whole pixels; a scale of 0.5 on a
                                // 1201-pixel height gives 600.
                                var height = (int)(scale2 * (int)originalImage.GetBitmapInfo().Height);
                                var width = (int)(scale2 * (int)originalImage.GetBitmapInfo().Width);

                                using (var scaledImage = Android.Graphics.Bitmap.CreateScaledBitmap(originalImage, width, height, true))
                                {
                                    using (Stream stream = File.Create(targetFile))
                                    {
                                        // Any name ending in png, in any case, is saved as
                                        // lossless PNG; every other name is saved as JPEG at
                                        // quality 95.
                                        if (targetFile.ToLower().EndsWith("png", StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            scaledImage.Compress(Bitmap.CompressFormat.Png, 100, stream);
                                        }
                                        else
                                        {
                                            scaledImage.Compress(Bitmap.CompressFormat.Jpeg, 95, stream);
                                        }
                                    }
                                    // Recycle frees the bitmap's pixel memory right away instead
                                    // of waiting for garbage collection.
                                    scaledImage.Recycle();
                                }
                            }
                            originalImage.Recycle();
                        }
                        else
                        {
                            Common.PrintMessage("Image scaling failed: " + sourceFile);
                        }
                    }
                }
            }
        }
    }
}
