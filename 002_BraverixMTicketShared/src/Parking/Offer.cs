using System;

namespace Braverix.MTicket.Shared.Parking
{
    /// <summary>
    /// Information de l'offre calculée
    /// </summary>
    public class Offer
    {
        /// <summary>
        /// Identifiant de l'offre
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Lien bdd parking distante
        /// </summary>
        public string AssetUri { get; set; }

        /// <summary>
        /// Nom de l'offre
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Durée gratuite restante
        /// </summary>
        public TimeSpan RemainingFreeTime { get; set; }

        /// <summary>
        /// Heure de début de stationnement
        /// </summary>
        public DateTimeOffset StartParkingDate { get; set; }

        /// <summary>
        /// Heure de fin de service
        /// </summary>
        public DateTimeOffset EndParkingDate { get; set; }

        /// <summary>
        /// Montant de la prestation
        /// </summary>
        public double Amount { get; set; }

        /// <summary>
        /// Montant minimal de la prestation proposée au choix
        /// </summary>
        public double MinimalOfferAmount { get; set; }

        /// <summary>
        /// Offre issu de l'équipement FPS
        /// </summary>
        public string FlowbirdOfferJson { get; set; }

        /// <summary>
        /// Montant du droit d'usage en euros
        /// </summary>
        public double FpsAmount { get; set; }

        /// <summary>
        /// Date de fin de stationnement maximale (&lt; now() + 24h )
        /// </summary>
        public DateTimeOffset MaxParkingDate { get; set; }

        /// <summary>
        /// Only MinimalOfferAmount is set here; the other fields keep defaults until filled.
        /// </summary>
        public Offer(double minimalOfferAmount)
        {
            MinimalOfferAmount = minimalOfferAmount;
        }
    }
}
