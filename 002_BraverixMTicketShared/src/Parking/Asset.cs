/*
 * Settable parking asset record with coordinates, an area type, and both numeric and string
 * identifiers.
 */
namespace Braverix.MTicket.Shared.Parking
{
    public class Asset
    {
        public int Id { get; set; }

        public int Number { get; set; }

        public string ExternalId { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public string AreaType { get; set; }
    }
}
