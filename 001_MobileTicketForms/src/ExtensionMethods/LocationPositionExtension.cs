/*
 * Converts between Xamarin.Essentials locations and Google Maps positions by copying latitude and
 * longitude only, so any other location data is dropped.
 */
using Xamarin.Essentials;

namespace MobileTicket.Forms.ExtensionMethods
{
    public static class LocationPositionExtension
    {
        public static Xamarin.Forms.GoogleMaps.Position ToPosition(this Location location) => new Xamarin.Forms.GoogleMaps.Position(location.Latitude, location.Longitude);
        public static Location ToLocation(this Xamarin.Forms.GoogleMaps.Position position) => new Location(position.Latitude, position.Longitude);
    }
}
