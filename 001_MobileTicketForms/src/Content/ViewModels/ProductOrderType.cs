namespace MobileTicket.Forms.Content.ViewModels
{
    /// <summary>
    /// Product kinds, valued as the products' TypeId in the product configuration.
    /// </summary>
    public enum ProductOrderType
    {
        Travel = 1,
        ParkingHours = 2,
        ParkingContract = 3,
        BikeRentalDeposit = 5,
        BikeRentalHour = 6,
        FreeETicket = 7
    }
}
