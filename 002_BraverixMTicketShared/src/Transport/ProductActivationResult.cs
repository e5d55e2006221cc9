using System;
namespace Braverix.MTicket.Shared.Transport
{
    /// <summary>
    /// Résultat de l'activation d'un produit
    /// </summary>
    public class ProductActivationResult
    {
        /// <summary>
        /// Numéro d'activation #SdDateJmJ
        /// </summary>
        public int ProductId { get; set; }

        /// <summary>
        /// Product name returned along with the activation result.
        /// </summary>
        public string Name { get; set; }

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
        /// Barcode of this activation; a null expiry date means no expiry was given.
        /// </summary>
        public string Barcode { get; set; }
        public DateTimeOffset? BarcodeExpirationDate { get; set; }
        /// <summary>
        /// Activation id, needed later to add passengers to this activation.
        /// </summary>
        public int ActivationId { get; set; }
        /// <summary>
        /// Contract id as an int, whereas ContractActivationRequest uses a long.
        /// </summary>
        public int ContractId { get; set; }
    }
}
