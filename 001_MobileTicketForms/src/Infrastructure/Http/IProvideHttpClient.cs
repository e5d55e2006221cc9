using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace MobileTicket.Forms.Infrastructure.Http
{
    public interface IProvideHttpClient
    {
        /// <summary>
        /// A client signed in to the ticketing API, or null when signing in failed.
        /// </summary>
        Task<HttpClient> GetClientAsync(CancellationToken cancellationToken = default);
    }
}
