/*
 * Holds the parking assets configuration, as stored on disk and returned by the server: a version
 * number, its update time and the asset entries.
 */
using System;
using System.Collections.Generic;

namespace MobileTicket.Forms.Services
{
    public class AssetsConfigurationVersion
    {
        public int Version { get; set; }

        public DateTimeOffset UpdatedAt { get; set; }

        public IEnumerable<Asset> Content { get; set; }
    }

    public class Asset : Braverix.MTicket.Shared.Parking.Asset
    {
    }
}
