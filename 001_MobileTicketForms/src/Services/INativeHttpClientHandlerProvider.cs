/*
 * Returns the HttpMessageHandler that HTTP clients are built on.
 */
using System.Net.Http;

namespace MobileTicket.Forms.Services
{
    public interface INativeHttpClientHandlerProvider
    {
        HttpMessageHandler GetNativeHttpClientHandler();
    }
}
