/*
 * Card data that is not saved, used by TransactionRequestBase.UnsavedCreditCard.
 */
using System.ComponentModel.DataAnnotations;

namespace Braverix.MTicket.Shared.Payment
{
    public class CreateCreditCard
    {
        public string Token { get; set; }

        public string Name { get; set; }
    }
}
