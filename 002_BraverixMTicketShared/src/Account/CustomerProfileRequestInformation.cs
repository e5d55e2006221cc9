using System;

namespace Braverix.MTicket.Shared.Account
{
    /// <summary>
    /// Informations d'état d'une demande de profil
    /// </summary>
    public class CustomerProfileRequestInformation
    {
        /// <summary>
        /// État de la demande de profil
        /// </summary>
        public CustomerProfileRequestState State { get; set; }

        /// <summary>
        /// Type de profil demandé
        /// </summary>
        public CustomerProfileType ProfileType { get; set; }

        /// <summary>
        /// Date de création de la demande
        /// </summary>
        public DateTimeOffset CreationDate { get; set; }

        /// <summary>
        /// Date de décision or NULL
        /// </summary>
        public DateTimeOffset? DecisionDate { get; set; }

        /// <summary>
        /// Commentaire de décision or NULL
        /// </summary>
        public string DecisionComment { get; set; }
       
    }
}
