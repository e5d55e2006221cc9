using System.Collections.Generic;

namespace Braverix.MTicket.Shared.Parking
{
    /// <summary>
    /// Profil offre parking
    /// </summary>
    public class Profile
    {
        /// <summary>
        /// Id du profil
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Nom du profil
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Liste des offres parking disponibles
        /// </summary>
        public List<Offer> Offers { get; set; }
    }
}
