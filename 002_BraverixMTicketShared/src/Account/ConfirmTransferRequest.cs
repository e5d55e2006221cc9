/*
 * Request body carrying only the transfer code to confirm.
 */
namespace Braverix.MTicket.Shared.Account
{
    public class ConfirmTransferRequest
    {
        public string TransferCode { get; set; }
    }
}
