/*
 * Holds the vehicles: Get reads them synchronously, RefreshAsync reloads them, optionally forced
 * or silently.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Braverix.MTicket.Shared.Vehicle;

namespace MobileTicket.Forms.Services
{
    public interface IProvideVehicles
    {
        IEnumerable<VehicleResult> Get();

        Task RefreshAsync(bool force, CancellationToken cancellationToken, bool silently = false);
    }
}
