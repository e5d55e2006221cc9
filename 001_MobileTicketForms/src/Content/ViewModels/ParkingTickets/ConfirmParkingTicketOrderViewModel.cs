using System;

namespace MobileTicket.Forms.Content.ViewModels.ParkingTickets
{
    /// <summary>
    /// Summary of a paid parking ticket; the page fills it before its bindings are created.
    /// </summary>
    public class ConfirmParkingTicketOrderViewModel
    {
        public string LicensePlate { get; set; }

        public TimeSpan ParkingDuration { get; set; }

        public DateTimeOffset StartParkingDate { get; set; }

        public DateTimeOffset EndParkingDate { get; set; }
    }
}
