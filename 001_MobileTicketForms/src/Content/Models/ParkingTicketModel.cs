/*
 * Carries a parking ticket's vehicle details, asset link, zone, validity window, extension flag
 * and two notification ids. All of them are copied by the ParkingProductActivatedModel
 * constructor.
 */
using System;

namespace MobileTicket.Forms.Content.Models
{
    public class ParkingTicketModel
    {
        public string VehicleName { get; set; }

        public string VehicleLicensePlate { get; set; }

        public bool VehicleIsPmr { get; set; }

        public string AssetUri { get; set; }

        public string ParkingZone { get; set; }

        public DateTimeOffset StartValidity { get; set; }

        public DateTimeOffset EndValidity { get; set; }

        public bool CanExtend { get; set; }

		public int WillExpireNotificationId { get; set; }

		public int ExpireNotificationId { get; set; }
	}
}
