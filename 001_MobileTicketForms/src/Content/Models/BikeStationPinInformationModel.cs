/*
 * Holds home-page map pin data for bike rental. A station pin carries a name plus counts of bikes,
 * free slots and total slots. An abstract base carries only an id, and its beach-station subtype
 * adds nothing to it.
 */
namespace MobileTicket.Forms.Content.Models
{
    public class BikeStationPinInformationModel : HomePagePin
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public int AvailableBikes { get; set; }

        public int FreeSlots { get; set; }

        public int TotalSlots { get; set; }
    }

    public abstract class BikeRentalPinInformationModelBase : HomePagePin
    {
        public string Id { get; set; }
    }

    public class BeachBikeStationPinInformationModel : BikeRentalPinInformationModelBase
    {

    }
}
