using System;
using System.Collections.Generic;

namespace Braverix.MTicket.Shared.Account
{
    /// <summary>
    /// Demande d'un type de profil par l'utilisateur
    /// </summary>
    public class CustomerProfileRequest
    {
        /// <summary>
        /// Type de profil demandé
        /// </summary>
        public CustomerProfileType Type { get; set; }

        /// <summary>
        /// Pièces justificatives associés à la demande
        /// </summary>
        public List<Attachement> Attachements { get; set; } = new List<Attachement>();
    }

    /// <summary>
    /// Pièce justificative associés à la demande de profil
    /// </summary>
    public class Attachement
    {
        /// <summary>
        /// Type de pièce
        /// </summary>
        public DocumentTypes Type { get; set; }

        /// <summary>
        /// Données du fichier
        /// </summary>
        public byte[] Data { get; set; }

        /// <summary>
        /// Type de contenu
        /// </summary>
        public string ContentType { get; set; }
    }
}
