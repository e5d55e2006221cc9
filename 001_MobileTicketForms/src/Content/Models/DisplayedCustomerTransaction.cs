/*
 * Holds one customer transaction for display: its date and amount, plus flags for parking, travel
 * and bike-rental products.
 */
using System;

namespace MobileTicket.Forms.Content.Models
{
    public class DisplayedCustomerTransaction
    {
        public int Id { get; set; }

        public DateTimeOffset Date { get; set; }

        public decimal Amount { get; set; }

        public bool HasParkingProducts { get; set; }

        public bool HasTravelProducts { get; set; }

        public bool HasBikeRentalProducts { get; set; }
    }
}
