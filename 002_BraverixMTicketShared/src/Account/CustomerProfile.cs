using System;

namespace Braverix.MTicket.Shared.Account
{
    /// <summary>
    /// Type des profils utilisateurs
    /// </summary>
    public class CustomerProfile
    {
        /// <summary>
        /// Type de profil du client
        /// </summary>
        public CustomerProfileType Type { get; set; }

        /// <summary>
        /// Date de début de validité du profil. Peut être null: permet un ajout dans la base de profils sans rimette en cause le passé.
        /// </summary>
        public DateTimeOffset? StartDate { get; set; }

        /// <summary>
        /// Date de fin de validité du profil.
        /// </summary>
        public DateTimeOffset EndDate { get; set; }

        /// <summary>
        /// Equal only for the exact same runtime type and the same Type, StartDate and EndDate.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || !this.GetType().Equals(obj.GetType()))
            {
                return false;
            }

            var other = (CustomerProfile)obj;

            return (this.Type == other.Type && this.StartDate == other.StartDate && this.EndDate == other.EndDate);
        }

        public override int GetHashCode()
        {
            // StartDate is left out of the hash; equal objects still get equal hashes.
            return (Type.GetHashCode() ^ EndDate.GetHashCode());
        }
    }
}
