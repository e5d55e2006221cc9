// Stands in for Xamarin.Essentials' Location, Geolocation and Permissions: the phone stands where
// the settings MTICKET_LATITUDE and MTICKET_LONGITUDE say (default: the app's own default position),
// and every permission is granted.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum DistanceUnits
    {
        Kilometers,
        Miles
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        /// <summary>
        /// Horizontal accuracy in metres.
        /// </summary>
        public double? Accuracy { get; set; }

        public double CalculateDistance(Location other, DistanceUnits units) => CalculateDistance(other.Latitude, other.Longitude, units);

        /// <summary>
        /// Great-circle (haversine) distance on a sphere of the Earth's mean radius, 6371 km.
        /// </summary>
        public double CalculateDistance(double latitude, double longitude, DistanceUnits units)
        {
            double Rad(double degrees) => degrees * Math.PI / 180;
            var a = Math.Pow(Math.Sin(Rad(latitude - Latitude) / 2), 2)
                + Math.Cos(Rad(Latitude)) * Math.Cos(Rad(latitude)) * Math.Pow(Math.Sin(Rad(longitude - Longitude) / 2), 2);
            var kilometers = 6371 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            return units == DistanceUnits.Miles ? kilometers / 1.609344 : kilometers;
        }
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public enum GeolocationAccuracy
    {
        Default = 0,
        Lowest = 1,
        Low = 2,
        Medium = 3,
        High = 4,
        Best = 5
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout = default)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; }

        public TimeSpan Timeout { get; }
    }

    public static class Geolocation
    {
        /// <summary>
        /// A fix at the phone's position with 10 m accuracy.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            double Setting(string name, double byDefault) =>
                double.TryParse(Environment.GetEnvironmentVariable(name), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : byDefault;
            // The request's accuracy and timeout are ignored: each call gives the configured
            // position at once and never null, while Xamarin.Essentials asks the platform, may
            // wait, and may give null or throw.
            return Task.FromResult(new Location(Setting("MTICKET_LATITUDE", 43.610809), Setting("MTICKET_LONGITUDE", 3.876648)) { Accuracy = 10 });
        }
    }

    /// <summary>
    /// Lacks Disabled (2) and Restricted (4), which Xamarin.Essentials' PermissionStatus also has.
    /// </summary>
    public enum PermissionStatus
    {
        Unknown = 0,
        Denied = 1,
        Granted = 3
    }

    public static class Permissions
    {
        public abstract class BasePermission
        {
        }

        public class LocationWhenInUse : BasePermission
        {
        }

        public class StorageRead : BasePermission
        {
        }

        public class Camera : BasePermission
        {
        }

        public class Photos : BasePermission
        {
        }

        /// <summary>
        /// Both answer Granted at once without asking, while Xamarin.Essentials checks the platform
        /// or prompts the user.
        /// </summary>
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() => Task.FromResult(PermissionStatus.Granted);

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() => Task.FromResult(PermissionStatus.Granted);
    }
}
