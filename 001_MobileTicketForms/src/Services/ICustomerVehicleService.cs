/*
 * Registers a vehicle from a request, deletes one by its integer id and lists vehicles
 * synchronously; the async calls take cancellation tokens.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Braverix.MTicket.Shared.Vehicle;

namespace MobileTicket.Forms.Services
{
    public interface ICustomerVehicleService
    {
        Task RegisterVehicleAsync(RegisterVehicleRequest request, CancellationToken cancellationToken);

        IEnumerable<VehicleResult> GetVehicleList();

        Task DeleteVehicle(int vehicleId, CancellationToken cancellationToken);
    }
}
