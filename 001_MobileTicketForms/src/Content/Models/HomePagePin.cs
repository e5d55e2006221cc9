namespace MobileTicket.Forms.Content.Models
{
    /// <summary>
    /// Data carried by a home map pin; Type tells which kind of place the pin stands for.
    /// </summary>
    public abstract class HomePagePin
    {
        public HomePagePinType Type { get; set; }
    }
}
