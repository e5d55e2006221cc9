using System;
namespace Braverix.MTicket.Shared.Transport
{
    /// <summary>
    /// Résultat de l'ajout d'un passager à un produit
    /// </summary>
    public class AddPassengerToProductResult
    {
        /// <summary>
        /// Numéro de produit
        /// </summary>
        public int ProductId { get; set; }

        /// <summary>
        /// Nb d'activations restant - Null si non limité
        /// </summary>
        public int? RemainingActivationCount { get; set; }

        /// <summary>
        /// Date d'activation
        /// </summary>
        public DateTimeOffset ActivatedAt { get; set; }

        /// <summary>
        /// Date de fin de validité du produit
        /// </summary>
        public DateTimeOffset ValidUntil { get; set; }
        /// <summary>
        /// Nb de passages actuel
        /// </summary>
        public int PassengerCount { get; set; }
        /// <summary>
        /// Barcode after the passenger was added; its expiry date may be null.
        /// </summary>
        public string Barcode { get; set; }
        public DateTimeOffset? BarcodeExpirationDate { get; set; }
        /// <summary>
        /// Contract that the updated activation belongs to, as an int here.
        /// </summary>
        public int ContractId { get; set; }
    }
}
