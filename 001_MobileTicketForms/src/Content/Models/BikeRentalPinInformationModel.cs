namespace MobileTicket.Forms.Content.Models
{
    public class BikeRentalPinInformationModel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public int AvailableBikes { get; set; }

        public int AvailableSlots { get; set; }
    }

    /// <summary>
    /// Base type holding only the identifier; subclasses add their own data.
    /// </summary>
    public abstract class BikeRentalPinInformationModelBase
    {
        public string Id { get; set; }
    }

    public class BeachBikeRentalPinInformationModel : BikeRentalPinInformationModelBase
    {

    }
}
