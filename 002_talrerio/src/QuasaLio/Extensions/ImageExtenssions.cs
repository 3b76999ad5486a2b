/*
 * Turns an image path into a Xamarin.Forms ImageSource. Web paths are downloaded into memory
 * through the shared HTTP client handler. Other paths are passed on as they are, and so is any
 * path while the device is offline.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using QuasaLio.Helpers;
using talrerio.im;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace QuasaLio.Extensions
{
    public static class ImageExtenssions
    {
        public static async Task<ImageSource> ImageUrlToImageSource(this string imagePath)
        {
            try
            {
                var httpClientHandler = new HttpClientHandler();
                httpClientHandler.ClientCertificateOptions = ClientCertificateOption.Manual;
                var httpClient = new HttpClient(DependencyService.Get<IHttpClientService>(DependencyFetchTarget.GlobalInstance).GetHttpClientHandler());
              

                if (imagePath == null)
                    return null;

                // A path counts as remote when it contains "http". A returned string becomes an
                // ImageSource through ImageSource's implicit string conversion.
                if (!imagePath.Contains("http") || (!CrossConnectivity.Current.IsConnected))
                {
                    return imagePath;
                }

                var stream = await httpClient.GetByteArrayAsync(imagePath);
                var byteArray = stream;
                // The bytes are held once, and each call of the factory wraps them in a new
                // MemoryStream, so the image can be read more than once.
                return ImageSource.FromStream(() => new System.IO.MemoryStream(byteArray));
            }
            catch (Exception ex) {
                // Any failure, such as a download error, is logged and gives null instead of an
                // exception.
                App.LoggingService.Debug("Failed to downlod image due to : " + ex.Message);
                return null;
            }
        }
    }
}
