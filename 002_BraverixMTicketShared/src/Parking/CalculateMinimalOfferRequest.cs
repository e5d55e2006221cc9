/*
 * Parking offer request driven by a minimal amount instead of an end date.
 */
using System;

namespace Braverix.MTicket.Shared.Parking
{
    public class CalculateMinimalOfferRequest
    {
        public int ProductId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Nullable, like in CalculateOfferRequest.
        /// </summary>
        public DateTimeOffset? StartDate { get; set; }
        /// <summary>
        /// Double, matching Offer.MinimalOfferAmount.
        /// </summary>
        public double MinimalAmount { get; set; }

        /// <summary>
        /// Offre issu de l'équipement FPS
        /// </summary>
        public string FlowbirdOfferJson { get; set; }
    }
}
