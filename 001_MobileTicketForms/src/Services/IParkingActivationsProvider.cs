/*
 * Holds the parking tickets: Get reads them synchronously, AddParkingTicket adds one, RefreshAsync
 * reloads them, optionally forced or silently, and ClearExpired drops expired ones.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MobileTicket.Forms.Content.Models;

namespace MobileTicket.Forms.Services
{
    public interface IParkingActivationsProvider
    {
        IEnumerable<ParkingTicketModel> Get();

        void AddParkingTicket(ParkingTicketModel activation);

        Task RefreshAsync(bool force, CancellationToken cancellationToken, bool silently = false);

        void ClearExpired();
    }
}
