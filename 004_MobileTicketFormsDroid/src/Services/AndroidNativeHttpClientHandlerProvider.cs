/*
 * Supplies an HTTP message handler that uses Android's native networking stack.
 */
using System.Net;
using System.Net.Http;

using MobileTicket.Forms.Services;

using Xamarin.Android.Net;

namespace MobileTicket.Forms.Droid.Services
{
    public class AndroidNativeHttpClientHandlerProvider : INativeHttpClientHandlerProvider
    {
        public HttpMessageHandler GetNativeHttpClientHandler()
        {
            // Creates a new handler on each call, and it decompresses gzip and deflate responses.
            return new AndroidClientHandler
                       {
                           AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
                       };
        }
    }
}
