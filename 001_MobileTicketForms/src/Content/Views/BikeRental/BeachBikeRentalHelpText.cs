namespace MobileTicket.Forms.Content.Views.BikeRental
{
    /// <summary>
    /// One page of the beach bike rental help carousel; Order is its position, starting at 1.
    /// </summary>
    public class BeachBikeRentalHelpText
    {
        public int Order { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string Line1 { get; set; }
        public string Line2 { get; set; }
        public string EndLine { get; set; }
        public string Link { get; set; }
    }
}
