using System;

namespace Braverix.MTicket.Shared.Account
{
    /// <summary>
    /// Type d'un document
    /// </summary>
    public enum DocumentTypes
    {
        /// <summary>
        /// Photo de pièce d'identité
        /// </summary>
        IDPicture = 1,

        /// <summary>
        /// Pièce d'identité
        /// </summary>
        IDDocument = 2,

        /// <summary>
        /// Document de resident
        /// </summary>
        Resident = 3,

        /// <summary>
        /// Autorisation parentale
        /// </summary>
        ParentAuthorization = 4,

        Residence = 5,

        Identity = 6,

        IdentityPicture = 7,

        ParentalAuthorization = 8,
    }
}
