using System;

namespace Braverix.MTicket.Shared.Parking
{
    /// <summary>
    /// Class de cacul d'offre parking
    /// </summary>
    public class CalculateOfferRequest
    {
        /// <summary>
        /// Identifiant du produit
        /// </summary>
        public int ProductId { get; set; }

        /// <summary>
        /// Nom de l'offre
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Date de début de stationnement
        /// </summary>
        public DateTimeOffset? StartDate { get; set; }

        /// <summary>
        /// Date de fin de stationnement
        /// </summary>
        public DateTimeOffset EndDate { get; set; }

        /// <summary>
        /// Offre issu de l'équipement FPS
        /// </summary>
        public string FlowbirdOfferJson { get; set; }
    }
}
