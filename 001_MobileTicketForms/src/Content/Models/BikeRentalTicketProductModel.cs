/*
 * Carries the rental identity, pin and validity dates that BikeRentalProductActivatedModel copies
 * in its constructor.
 */
using System;

namespace MobileTicket.Forms.Content.Models
{
    public class BikeRentalTicketProductModel
    {
        public string Identity { get; set; }
        
        public string Pin { get; set; }

        public DateTimeOffset StartValidityDate { get; set; }

        public DateTimeOffset EndValidityDate { get; set; }
    }
}
