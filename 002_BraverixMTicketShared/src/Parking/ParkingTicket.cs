using System;

namespace Braverix.MTicket.Shared.Parking
{
    /// <summary>
    /// Parking right for one plate between StartValidity and EndValidity.
    /// </summary>
    public class ParkingTicket
    {
        public DateTimeOffset StartValidity { get; set; }

        public DateTimeOffset EndValidity { get; set; }

        public string LicensePlate { get; set; }

        public string AssetUri { get; set; }

        /// <summary>
        /// True when this ticket can still be extended.
        /// </summary>
        public bool CanExtend { get; set; }

        /// <summary>
        /// Nom de la zone tarifaire
        /// </summary>
        public string TariffArea { get; set; }

        /// <summary>
        /// Nom du véhicule
        /// </summary>
        public string VehicleName { get; set; }

        /// <summary>
        /// TRUE si usage des PMR
        /// </summary>
        public bool VehiclePmr { get; set; }
    }
}
