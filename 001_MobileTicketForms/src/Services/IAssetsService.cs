/*
 * Asks for the latest assets configuration version; the token is required.
 */
using System.Threading;
using System.Threading.Tasks;

namespace MobileTicket.Forms.Services
{
    public interface IAssetsService
    {
        Task<AssetsConfigurationVersion> GetLatestAssetsVersion(CancellationToken cancellationToken);
    }
}
