/*
 * Holds a map pin's id, zone, number and Uri, with no behaviour.
 */
namespace MobileTicket.Forms.Content.Models
{
    public class PinInformationModel
    {
        public int PinId { get; set; }
        public string Zone { get; set; }
        public int Number { get; set; }
        public string Uri { get; set; }
    }
}
