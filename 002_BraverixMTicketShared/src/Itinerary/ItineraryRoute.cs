using System;
using System.Collections.Generic;

namespace Braverix.MTicket.Shared.Itinerary
{
    /// <summary>
    /// Route result; Coordinates may be null when no route was found.
    /// </summary>
    public class ItineraryRoute
    {
        /// <summary>
        /// Collection de points GPS pour composer l'itinéraire. Peut être null si aucun resultat n'a pu être récupéré
        /// </summary>
        public IEnumerable<CoordinatePoint> Coordinates { get; set; }

        /// <summary>
        /// Distance de l'itinéraire en mètres. > 0
        /// </summary>
        public double Distance { get; set; }

        /// <summary>
        /// Durée de l'itinéraire. > 0
        /// </summary>
        public TimeSpan Duration { get; set; }
    }
}
