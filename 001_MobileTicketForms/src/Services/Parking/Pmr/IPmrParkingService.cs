/*
 * Returns the PmrParkingSensor list asynchronously, with a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace MobileTicket.Forms.Services.Parking.Pmr
{
    public interface IPmrParkingService
    {
        Task<IEnumerable<PmrParkingSensor>> GetPmrParking(CancellationToken cancellationToken);
    }
}
