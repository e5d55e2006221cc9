using System;

namespace Braverix.MTicket.Shared.Account
{
    /// <summary>
    /// Type de profil utilisateur
    /// </summary>
    public enum CustomerProfileType
    {
        /// <summary>
        /// Résident de Montpellier avec Gratuité Weekend
        /// </summary>
        ResidentGratuiteWeekend = 1,

        /// <summary>
        /// Résident de Montpellier avec Gratuité tous les jours
        /// </summary>
        ResidentGratuiteTotale = 2,

        Resident = 3,

        Scholarship = 4
    }
}
