namespace MobileTicket.Forms.Content.Models
{
    /// <summary>
    /// Disabled parking bay pin; its occupancy is shown by the pin's label and icon.
    /// </summary>
    public class PmrParkingPinInformationModel : HomePagePin
    {
    }
}
