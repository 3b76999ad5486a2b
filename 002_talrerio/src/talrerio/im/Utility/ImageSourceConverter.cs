/*
 * Turns a bound image path or address into something an Image can display. A value containing
 * "http" is downloaded when the device reports a connection and wrapped in a stream source; any
 * other value is passed back as its string. Null input, or any failure after logging, gives null.
 */
using System;
using System.IO;
using System.Net.Http;
using QuasaLio.Helpers;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talrerio.im.Utility
{
    public class ImageSourceConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                HttpClientHandler handler = new HttpClientHandler();
                handler.ClientCertificateOptions = ClientCertificateOption.Manual;
                // The handler comes from the IHttpClientService registered with DependencyService.
                HttpClient httpClient = new HttpClient(DependencyService.Get<IHttpClientService>().GetHttpClientHandler());

                if (value == null) { return null; }
                
                if (value.ToString().Contains("http") && CrossConnectivity.Current.IsConnected)
                {
                   
                    // .Result blocks until the download completes, and its failures land in the
                    // catch below.
                    byte[] imageAsBytes = httpClient.GetByteArrayAsync(value.ToString()).Result;
                    // The factory builds a fresh stream over the same bytes on each call.
                    return ImageSource.FromStream(() => new MemoryStream(imageAsBytes));

                }
                else
                {
                    return value.ToString();
                }
            }
            catch (Exception ex)
            {
                App.LoggingService.Debug("Failed to downlod image due to : " + ex.Message, 40, "Convert");
                return null;
            }


        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        /// <summary>
        /// Returning the instance itself lets XAML use the converter directly as a markup
        /// extension.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
