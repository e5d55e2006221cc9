namespace MobileTicket.Forms.Content.Models
{
    /// <summary>
    /// Street parking meter pin: the meter's asset id, zone, number and external uri.
    /// </summary>
    public class StreetParkingPinInformationModel : HomePagePin
    {
        public int PinId { get; set; }
        public string Zone { get; set; }
        public int Number { get; set; }
        public string Uri { get; set; }
    }
}
