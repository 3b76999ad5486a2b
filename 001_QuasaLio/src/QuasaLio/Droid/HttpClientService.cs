/*
 * Registers an Android handler factory with Xamarin.Forms' DependencyService so shared code can
 * obtain an AndroidClientHandler.
 */
using QuasaLio.Helpers;
using Xamarin.Android.Net;

[assembly: Xamarin.Forms.Dependency(typeof(QuasaLio.Droid.HttpClientService))]
namespace QuasaLio.Droid
{
    public class HttpClientService : IHttpClientService
    {
        public System.Net.Http.HttpClientHandler GetHttpClientHandler()
        {
            return new AndroidClientHandler();
        }
    }
}
