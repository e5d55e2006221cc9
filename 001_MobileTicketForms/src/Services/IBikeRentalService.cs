/*
 * Reads bike rental data: the stations, the bikes, an estimated rental amount as a decimal and
 * whether a ticket is pending; every call takes a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Braverix.MTicket.Shared.BikeRental;

namespace MobileTicket.Forms.Services
{
    public interface IBikeRentalService
    {
        Task<IEnumerable<BikeRentalStation>> GetBikeStations(CancellationToken cancellationToken);

        Task<IEnumerable<Bike>> GetBikes(CancellationToken cancellationToken);

        Task<decimal> GetEstimateRentalAmount(CancellationToken cancellationToken);

        Task<bool> IsTicketPending(CancellationToken cancellationToken);
    }
}
