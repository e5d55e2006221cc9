namespace MobileTicket.Forms.Content.Models
{
    /// <summary>
    /// Kinds of place shown on the home map, also used as the selected map filter.
    /// </summary>
    public enum HomePagePinType
    {
        None,
        Transport,
        BikeRental,
        BeachBikeRental,
        ParkingPMR,
        StreetParking
    }
}
