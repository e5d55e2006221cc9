/*
 * Returns user account data; GetUserAccountStateFromServer takes an optional token,
 * GetUserAccountState takes none.
 */
using System.Threading;
using System.Threading.Tasks;

namespace MobileTicket.Forms.Services
{
    public interface IProvideUserAccount
    {
        Task<SecureStorageKeys.UserAccountData> GetUserAccountStateFromServer(CancellationToken cancellationToken = default);

        Task<SecureStorageKeys.UserAccountData> GetUserAccountState();
    }
}
