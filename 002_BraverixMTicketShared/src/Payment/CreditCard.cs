/*
 * Saved card as shown to the customer: brand, dates, last four digits and default flag.
 */
using System;

namespace Braverix.MTicket.Shared.Payment
{
    public class CreditCard
    {
        public int Id { get; set; }

        public string Brand { get; set; }

        public DateTimeOffset CreatedAt { get; set; }

        public DateTimeOffset ExpiresAt { get; set; }

        public string Last4Digits { get; set; }

        public bool IsDefault { get; set; }
    }
}
