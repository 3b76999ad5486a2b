/*
 * Posts content to a URL, sending the same HttpContent again until a success status arrives or the
 * number of attempts reaches numberOfRetry, and returns the last response.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace QuasaLio.Extensions
{
	public static class HttpClientExtension
	{
		public static async Task<HttpResponseMessage> PostWithRetryAsync(this HttpClient httpClient, string url, HttpContent httpContent, int numberOfRetry = 2)
		{
			HttpResponseMessage httpResponseMessage = null;
			int retryCount = 0;
			bool isSuccessStatusCode = false;
			// The body always runs at least once, so a numberOfRetry of 0 or 1 still makes one
			// post, and the default of 2 allows at most two.
			do
			{
				httpResponseMessage = await httpClient.PostAsync(url, httpContent);
				isSuccessStatusCode = httpResponseMessage.IsSuccessStatusCode;
				retryCount = retryCount + 1;
			} while (!isSuccessStatusCode && retryCount < numberOfRetry);
			return httpResponseMessage;
		}
	}
}
