/*
 * Supplies the public key for Stripe through a single property.
 */
namespace MobileTicket.Forms.Configuration
{
    public interface IProvideStripePublicKey
    {
        string PublicKey { get; }
    }
}
