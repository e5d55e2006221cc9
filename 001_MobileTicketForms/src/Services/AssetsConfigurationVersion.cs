using System;
using System.Collections.Generic;

namespace MobileTicket.Forms.Services
{
    /// <summary>
    /// Serialized as a whole to the parking assets file; Version is sent back to the server to ask
    /// for changes only.
    /// </summary>
    public class AssetsConfigurationVersion
    {
        public int Version { get; set; }

        public DateTimeOffset UpdatedAt { get; set; }

        public IEnumerable<Asset> Content { get; set; }
    }

    public class Asset
    {
        public int Id { get; set; }

        public int Number { get; set; }

        public string ExternalId { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public string AreaType { get; set; }
    }
}
