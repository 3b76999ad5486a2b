/*
 * Async HTTP post contract taking a token and a URL, with one variant sending raw text and one
 * sending a DeltaFetchRequest.
 */
using System.Net.Http;
using System.Threading.Tasks;
using talrerio.im.Entity;
using Newtonsoft.Json;

namespace QuasaLio.BusinessLayer.Helpers
{
    public interface INetworkUtility
    {
        Task<string> PostAsync(string token, string appUrl, string requestContent);
        Task<string> PostAsyncForDelta(string token, string appUrl, DeltaFetchRequest requestparams);
    }
}
