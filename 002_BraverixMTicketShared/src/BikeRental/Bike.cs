using System;

namespace Braverix.MTicket.Shared.BikeRental
{
    /// <summary>
    /// Ce modèle est utilisé pour les requêtes venant de l'application
    /// </summary>
    public class Bike
    {
        /// <summary>
        /// Bike id; StartDate is when the rental started.
        /// </summary>
        public string Id { get; set; }

        public DateTimeOffset StartDate { get; set; }
    }
}
