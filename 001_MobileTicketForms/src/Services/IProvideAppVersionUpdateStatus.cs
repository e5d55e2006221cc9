/*
 * Checks whether a newer app version exists; the token is optional.
 */
using System.Threading;
using System.Threading.Tasks;

namespace MobileTicket.Forms.Services
{
    public interface IProvideAppVersionUpdateStatus
    {
        Task CheckForUpdates(CancellationToken cancellationToken = default);
    }
}
