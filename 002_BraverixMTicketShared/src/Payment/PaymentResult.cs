/*
 * Payment reply that pairs the transaction id with a 3-D Secure URL.
 */
namespace Braverix.MTicket.Shared.Payment
{
    public class PaymentResult
    {
        public int TransactionId { get; set; }

        public string ThreeDSecureUrl { get; set; }
    }
}
