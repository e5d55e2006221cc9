namespace Braverix.MTicket.Shared.Transport
{
    using System;

    /// <summary>
    /// Information de passage de bus/tram
    /// </summary>
    public class Departure
    {
        /// <summary>
        /// Headsign (destination finale)
        /// </summary>
        public string HeadSign { get; set; }

        /// <summary>
        /// Heures de départ.
        /// </summary>
        public DepartureDateTime[] DepartureDateTimes { get; set; }

        /// <summary>
        /// Route
        /// </summary>
        public string Route { get; set; }
        
        /// <summary>
        /// Direction and RouteType are plain integers; their values are not mapped here.
        /// </summary>
        public int Direction { get; set; }
        public int RouteType { get; set; }
    }

    /// <summary>
    /// One departure time, flagged as theoretical or not.
    /// </summary>
    public class DepartureDateTime
    {
        /// <summary>
        /// Both values are set at construction, so a time never comes without its theoretical flag.
        /// </summary>
        public DepartureDateTime(DateTime dateTime, bool isTheorical)
        {
            DateTime = dateTime;
            IsTheorical = isTheorical;
        }

        public DateTime DateTime { get; set; }
        /// <summary>
        /// True when the time is theoretical rather than a live estimate.
        /// </summary>
        public bool IsTheorical { get; set; }
    }


}
