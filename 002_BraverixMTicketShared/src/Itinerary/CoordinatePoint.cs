/*
 * Latitude and longitude pair, set only through the constructor, that prints as longitude then
 * latitude.
 */
namespace Braverix.MTicket.Shared.Itinerary
{
    /// <summary>
    /// Point
    /// </summary>
    public class CoordinatePoint
    {
        public CoordinatePoint(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; private set; }

        public double Longitude { get; private set; }

        public override string ToString()
        {
            // A dot separator keeps the output independent of the current culture, so a decimal
            // comma never clashes with the field comma.
            var numberFormatter = new System.Globalization.NumberFormatInfo()
            {
                NumberDecimalSeparator = "."
            };

            // Longitude comes first: latitude 43.6 and longitude 3.87 give "3.87,43.6".
            return Longitude.ToString(numberFormatter) + "," + Latitude.ToString(numberFormatter);
        }
    }
}
