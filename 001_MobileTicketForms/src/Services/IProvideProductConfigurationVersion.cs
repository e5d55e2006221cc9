/*
 * Holds the products configuration version: Get returns it synchronously, GetAsync asynchronously
 * with a token, and RefreshAsync reloads it.
 */
using System.Threading;
using System.Threading.Tasks;
using Braverix.MTicket.Shared.ConfigVersion;

namespace MobileTicket.Forms.Services
{
    public interface IProvideProductConfigurationVersion
    {
        ProductsConfigurationVersion Get();

        Task<ProductsConfigurationVersion> GetAsync(CancellationToken cancellationToken);

        Task RefreshAsync(bool force, CancellationToken cancellationToken, bool silently = false);
    }
}
