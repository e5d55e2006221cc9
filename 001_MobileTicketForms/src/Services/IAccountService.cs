/*
 * Account operations on the e-mail link: confirming a mail, requesting and confirming a transfer,
 * removing the account and reading the user id.
 */
using System.Threading;
using System.Threading.Tasks;

namespace MobileTicket.Forms.Services
{
    public interface IAccountService
    {
        Task ConfirmMail(string email, bool forceUpdate = false, CancellationToken cancellationToken = default);

        Task<bool> RequestTransfer(string email, CancellationToken cancellationToken = default);

        /// <summary>
        /// Only this call requires an explicit token.
        /// </summary>
        Task<bool> ConfirmTransfer(string email, string transferCode, CancellationToken cancellationToken);

        Task RemoveAccount(CancellationToken cancellationToken = default);

        Task<string> GetUserIdAsync(CancellationToken cancellationToken = default);
    }
}
