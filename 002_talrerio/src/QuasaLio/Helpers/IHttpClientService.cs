/*
 * Contract for supplying the HttpClientHandler that HttpClient instances are built on.
 */
using QuasaLio.Helpers;
using System.Net.Http;
using Xamarin.Forms;

namespace QuasaLio.Helpers
{
    public interface IHttpClientService
    {
     
        HttpClientHandler GetHttpClientHandler();
    }
}
