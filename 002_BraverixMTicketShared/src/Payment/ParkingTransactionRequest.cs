using System;

namespace Braverix.MTicket.Shared.Payment
{
    /// <summary>
    /// Requête de création d'une transaction d'achat parking
    /// </summary>
    public class ParkingTransactionRequest : TransactionRequestBase
    {
        /// <summary>
        /// Opération: AuCarre, FPS..
        /// </summary>
        public TransactionOperation Operation { get; set; }

        /// <summary>
        /// Montant payant stationnement simple demandé
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// Plaque d'immatriculation
        /// </summary>
        public string LicensePlate { get; set; }

        /// <summary>
        /// Nom de la zone du parkmètre
        /// </summary>
        public string Zone { get; set; }

        /// <summary>
        /// Durée de stationnement
        /// </summary>
        public TimeSpan Duration { get; set; }

        /// <summary>
        /// Offre paiement FPS de payload
        /// </summary>
        public string FlowbirdOfferPayload { get; set; }
    }
}
