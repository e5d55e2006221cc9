/*
 * Declares one cancellable asynchronous call that returns Departure items for the given
 * platformsId array.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Braverix.MTicket.Shared.Transport;

namespace MobileTicket.Forms.Services.Transport
{
    public interface ITransportTimetableService
    {
        Task<IEnumerable<Departure>> GetDeparturesAsync(string[] platformsId, CancellationToken cancellationToken);
    }
}
