/*
 * Holds the user's contracts, the active free ride product and free ride times; RefreshAsync
 * reloads them, and LastCreatedContractId is a settable id that may be null.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Braverix.MTicket.Shared.Transport;

namespace MobileTicket.Forms.Services
{
    public interface IProvideContracts
    {
        long? LastCreatedContractId { get; set; }

        IEnumerable<UserContractInformation> Get();

        int? GetActiveFreeRideProduct();

        IEnumerable<FreeRideTime> GetFreeRideTimes();

        Task RefreshAsync(bool force, CancellationToken cancellationToken, bool silently = false);
    }
}
