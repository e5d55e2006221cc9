/*
 * Customer profiles and picture: RefreshAsync, optionally forced, updates them, while GetProfiles
 * and the nullable CustomerPicture are synchronous reads; the other async calls check, allow and
 * submit profile requests.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Braverix.MTicket.Shared.Account;

namespace MobileTicket.Forms.Services
{
    public interface ICustomerProfileService
    {
        Task RefreshAsync(bool force, CancellationToken cancellationToken);

        List<CustomerProfile> GetProfiles();

        byte[]? CustomerPicture { get; }

        Task<List<CustomerProfileRequestInformation>> CheckProfileRequestStatesAsync(CancellationToken cancellationToken);

        Task SubmitProfileRequestAsync(CancellationToken cancellationToken);

        Task<bool> CanRequestProfileAsync(CancellationToken cancellationToken);
    }
}
