using System;

namespace Braverix.MTicket.Shared.ConfigVersion
{
    /// <summary>
    /// Période d'utilisation d'une offre
    /// </summary>
    public class ProductUsablePeriod
    {
        /// <summary>
        /// Identifiant du produit associé à ce créneau horaire
        /// </summary>
        public int ProductId { get; set; }

        /// <summary>
        /// Jour de la semaine
        /// </summary>
        public DayOfWeek DayOfWeek { get; set; }

        /// <summary>
        /// Horaire de debut
        /// </summary>
        public TimeSpan FromTime { get; set; }

        /// <summary>
        /// Horaire de fin
        /// </summary>
        public TimeSpan ToTime { get; set; }
    }
}
