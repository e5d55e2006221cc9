/*
 * Holds a contract's display values, with dates and remaining activations already turned into
 * strings. PictureName defaults to a ticket picture unless it is set.
 */
namespace MobileTicket.Forms.Content.Models
{
    public class DisplayedContract
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public string RemainingActivation { get; set; }

        public string StartActivationDate { get; set; }

        public string State { get; set; }

        public bool ActivationEnabled { get; set; }

        public int ProductId { get; set; }

        public string PictureName { get; set; } = "PictoTicket.png";
    }
}
