/*
 * Holds the bike rental ticket: Get reads it synchronously; RefreshAsync has no force flag.
 */
using System.Threading;
using System.Threading.Tasks;
using MobileTicket.Forms.Content.Models;

namespace MobileTicket.Forms.Services
{
    public interface IProvideBikeRentalTicketActivations
    {
        BikeRentalTicketProductModel Get();

        Task RefreshAsync(CancellationToken cancellationToken, bool silently = false);
    }
}
