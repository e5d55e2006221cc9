/*
 * Bike rental payment request holding only the inherited card selection fields.
 */
namespace Braverix.MTicket.Shared.Payment
{
    public class BikeRentalTransactionRequest : TransactionRequestBase
    {
    }
}
