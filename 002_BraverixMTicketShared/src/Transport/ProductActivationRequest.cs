/*
 * Activation request that names only the product id to activate.
 */
namespace Braverix.MTicket.Shared.Transport
{
    public class ProductActivationRequest
    {
        public int ProductId { get; set; }
    }
}
