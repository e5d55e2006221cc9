// Stands in for Xamarin.Forms.GoogleMaps' position, distance, span and camera types.
using System;

namespace Xamarin.Forms.GoogleMaps
{
    public struct Position : IEquatable<Position>
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public bool Equals(Position other) => Latitude == other.Latitude && Longitude == other.Longitude;

        public override bool Equals(object obj) => obj is Position other && Equals(other);

        public override int GetHashCode() => Latitude.GetHashCode() ^ (Longitude.GetHashCode() * 397);

        public static bool operator ==(Position left, Position right) => left.Equals(right);

        public static bool operator !=(Position left, Position right) => !left.Equals(right);
    }

    public struct Distance
    {
        private Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public static Distance FromMeters(double meters) => new Distance(meters);

        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * 1000);
    }

    public sealed class MapSpan
    {
        private MapSpan(Position center, Distance radius)
        {
            Center = center;
            Radius = radius;
        }

        public Position Center { get; }

        public Distance Radius { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius);
    }

    public sealed class CameraPosition
    {
        public CameraPosition(Position target, double zoom)
        {
            Target = target;
            Zoom = zoom;
        }

        public Position Target { get; }

        /// <summary>
        /// Google Maps zoom level: at zoom z one unit of the screen covers
        /// 156543.03392 * cos(latitude) / 2^z metres.
        /// </summary>
        public double Zoom { get; }

        /// <summary>
        /// The camera that shows the span's radius on each side of its centre across a 360 units
        /// wide map (the phone's width).
        /// </summary>
        internal static CameraPosition Showing(MapSpan span)
        {
            var metersPerUnit = 2 * span.Radius.Meters / 360;
            return new CameraPosition(span.Center, Math.Log(156543.03392 * Math.Cos(span.Center.Latitude * Math.PI / 180) / metersPerUnit, 2));
        }
    }
}
