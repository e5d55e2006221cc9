namespace Braverix.MTicket.Shared.Transport
{
    using System;

    /// <summary>
    /// Type de résultat de renouvellement de barècode
    /// </summary>
    public class BarcodeRenewResult
    {
        /// <summary>
        /// Identifiant du contrat
        /// </summary>
        public long ActivationId { get; set; }

        /// <summary>
        /// Barcode
        /// </summary>
        public string Barcode { get; set; }

        /// <summary>
        /// Date d'expiration du barecode
        /// </summary>
        public DateTimeOffset? BarcodeExpirationDate { get; set; }
    }
}
