/*
 * Sends JSON POST requests and returns the response body as a string. Each call builds its own
 * HttpClient over an AndroidClientHandler with gzip decompression and a 360-second timeout. The
 * client carries one identifying header: the token as Authorization, or the provision code as
 * ProvisionCode. The client and response are disposed when the call finishes, and any status other
 * than 200 OK raises an Exception carrying the reason phrase. PostAsyncForDelta first serializes
 * its request object with Json.NET, then follows the same path as PostAsync.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;
using QuasaLio.BusinessLayer.Helpers;

using System.Net;
using System.Text;
using System.Net.Http.Headers;
using Xamarin.Android.Net;

[assembly: Xamarin.Forms.Dependency(typeof(QuasaLio.iOS.Helpers.NetworkUtility))]
namespace QuasaLio.iOS.Helpers
{
    public class NetworkUtility : INetworkUtility
    {
        public async Task<string> PostAsync(string token, string appUrl, string requestContent)
        {
            using (HttpClient httpClient = CreateHttpClient(token))
            {
                HttpContent contentPost = new StringContent(requestContent, Encoding.UTF8,"application/json");

                // Replacing the header drops the charset parameter that StringContent adds, so the
                // request declares bare application/json while the body stays UTF-8.
                contentPost.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                using (HttpResponseMessage httpResponseMessage = await httpClient.PostAsync(appUrl, contentPost))
                {
                    // Only 200 counts as success; 201 or 204 also fall through to the throw, and
                    // the body is then not read.
                    if (httpResponseMessage.StatusCode == HttpStatusCode.OK)
                    {
                        return await httpResponseMessage.Content.ReadAsStringAsync();
                    }

                    throw new Exception(httpResponseMessage?.ReasonPhrase);
                }
            }
        }

        private static HttpClient CreateHttpClient(string token)
        {
            
            var androidMessageHandler = new AndroidClientHandler();
            // Pairs with the gzip Accept-Encoding header below, so compressed responses are
            // inflated before ReadAsStringAsync sees them.
            androidMessageHandler.AutomaticDecompression = System.Net.DecompressionMethods.GZip;

            HttpClient httpClient = new HttpClient(androidMessageHandler)

            {
                Timeout = TimeSpan.FromSeconds(360)

            };
            // The token is sent exactly as given, with no scheme prefix added and no format check,
            // so callers must pass the full header value.
            httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", token);
            httpClient.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));
            return httpClient;
        }
        /// <summary>
        /// Same request flow as PostAsync, except the server identifies the caller by provision
        /// code rather than by Authorization token.
        /// </summary>
        public async Task<string> PostUsingProvisionCodeAsync(string provisionCode, string appUrl, string requestContent)
        {
            using (HttpClient httpClient = CreateProvisionCodeHttpClient(provisionCode))
            {
                HttpContent contentPost = new StringContent(requestContent, Encoding.UTF8, "application/json");

                contentPost.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                using (HttpResponseMessage httpResponseMessage = await httpClient.PostAsync(appUrl, contentPost))
                {
                    if (httpResponseMessage.StatusCode == HttpStatusCode.OK)
                    {
                        return await httpResponseMessage.Content.ReadAsStringAsync();
                    }

                    throw new Exception(httpResponseMessage?.ReasonPhrase);
                }
            }
        }
        private static HttpClient CreateProvisionCodeHttpClient(string provisionCode)
        {
            var androidMessageHandler = new AndroidClientHandler();
            androidMessageHandler.AutomaticDecompression = System.Net.DecompressionMethods.GZip;

            HttpClient httpClient = new HttpClient(androidMessageHandler)

            {
                Timeout = TimeSpan.FromSeconds(360)

            };
            httpClient.DefaultRequestHeaders.TryAddWithoutValidation("ProvisionCode", provisionCode);
            httpClient.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));
            return httpClient;
        }

        public async Task<string> PostAsyncForDelta(string token, string appUrl, talrerio.im.Entity.DeltaFetchRequest requestparams)
        {
            // The DeltaFetchRequest is turned into the JSON body here, so callers pass an object
            // instead of a prepared string.
            var requestContent = JsonConvert.SerializeObject(requestparams);

            using (HttpClient httpClient = CreateHttpClient(token))
            {
                HttpContent contentPost = new StringContent(requestContent, Encoding.UTF8, "application/json");

                contentPost.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                using (HttpResponseMessage httpResponseMessage = await httpClient.PostAsync(appUrl, contentPost))
                {
                    if (httpResponseMessage.StatusCode == HttpStatusCode.OK)
                    {
                        return await httpResponseMessage.Content.ReadAsStringAsync();
                    }

                    throw new Exception(httpResponseMessage?.ReasonPhrase);
                }
            }
        }
    }
}
