/*
 * Declares a synchronous Get of the stations configuration version and a cancellable, awaitable
 * RefreshAsync.
 */
using System.Threading;
using System.Threading.Tasks;

namespace MobileTicket.Forms.Services.Transport
{
    public interface ITransportStationProvider
    {
        TransportStationsConfigurationVersion Get();

        Task RefreshAsync(bool force, CancellationToken cancellationToken, bool silently = false);
    }
}
