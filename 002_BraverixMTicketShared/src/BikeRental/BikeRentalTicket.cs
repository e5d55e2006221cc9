namespace Braverix.MTicket.Shared.BikeRental
{
    using System;

    /// <summary>
    /// Type de ticket Velotam
    /// </summary>
    [Serializable]
    public class BikeRentalTicket
    {
        /// <summary>
        /// Identifiant de contrat cyclocity
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// Code pin temporaire
        /// </summary>
        public string Pin { get; set; }

        /// <summary>
        /// Date de début de validité
        /// </summary>
        public DateTimeOffset StartValidityDate { get; set; }

        /// <summary>
        /// Date de fin de validité
        /// </summary>
        public DateTimeOffset EndValidityDate { get; set; }


    }
}
