using QuasaLio.Helpers;
using Xamarin.Android.Net;

namespace QuasaLio.Droid
{
    public class HttpClientService : IHttpClientService
    {
        /// <summary>
        /// Returns a new Android native handler on every call.
        /// </summary>
        public System.Net.Http.HttpClientHandler GetHttpClientHandler()
        {
            return new AndroidClientHandler();
        }
    }
}
