namespace Braverix.MTicket.Shared.Transport
{
    using System;

    /// <summary>
    /// Type de retour d'information de contract utilisateur
    /// </summary>
    public class UserContractInformation
    {
        /// <summary>
        /// Identifiant du contrat
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Identifiant du produit actif
        /// </summary>
        public int ProductId { get; set; }

        /// <summary>
        /// État du contract
        /// </summary>
        public string State { get; set; }

        /// <summary>
        /// Date d'activation du contrat
        /// </summary>
        public DateTimeOffset? StartActivationDate { get; set; }

        /// <summary>
        /// Date de début de validité du contrat
        /// </summary>
        public DateTimeOffset? StartDate { get; set; }

        /// <summary>
        /// Date de fin de validité du contrat
        /// </summary>
        public DateTimeOffset? EndDate { get; set; }

        /// <summary>
        /// Limitation d'usage du contrat
        /// </summary>
        public bool IsMultiActivatable { get; set; }

        /// <summary>
        /// Nb d'usage restant
        /// </summary>
        public int? RemainingActivationCount { get; set; }


        /// <summary>
        /// Date de fin d'utilisation
        /// </summary>
        [Obsolete("Replaced by EndDate. EndActivationDate n'est pas la date de fin d'activation mais la date de fin de validité du contrat.")]
        public DateTimeOffset? EndActivationDate { get; set; }
    }
}
