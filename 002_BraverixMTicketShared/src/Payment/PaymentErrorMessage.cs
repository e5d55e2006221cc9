/*
 * Payment failure reply that carries only an error code string.
 */
namespace Braverix.MTicket.Shared.Payment
{
    public class PaymentErrorMessage
    {
        public string Code { get; set; }
    }
}
