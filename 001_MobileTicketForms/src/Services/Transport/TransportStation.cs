using System.Collections.Generic;

namespace MobileTicket.Forms.Services.Transport
{
    /// <summary>
    /// Stop list together with the version number it was read with.
    /// </summary>
    public class TransportStationsConfigurationVersion
    {
        public int Version { get; set; }

        public IEnumerable<GroupedStop> Content { get; set; }
    }

    public class GroupedStop
    {
        /// <summary>
        /// A grouped stop can carry several ids under one name and position.
        /// </summary>
        public IEnumerable<string> Id { get; set; }

        public string Name { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }
}
