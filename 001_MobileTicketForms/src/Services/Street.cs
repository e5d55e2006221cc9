/*
 * Wraps a street line belonging to a zone and builds a Google Maps polyline for it with stroke
 * width 5, coloured by the zone code.
 */
using System.Collections.Generic;
using System.Drawing;
using NetTopologySuite.Geometries;
using Xamarin.Essentials;
using Xamarin.Forms.GoogleMaps;

namespace MobileTicket.Forms.Services
{
    public class Street
    {
        public Street(string zone, LineString lineString)
        {
            Zone = zone;
            LineString = lineString;
            Polyline = new Xamarin.Forms.GoogleMaps.Polyline {
                StrokeWidth = 5
            };
            // Each of the four codes O, V, J and R gets its own fixed RGB stroke colour. Any other
            // code, null included, matches no case and keeps the polyline's default colour.
            switch (Zone)
            {
                case "O":
                    Polyline.StrokeColor = Color.FromArgb(244, 137, 0);
                    break;
                case "V":
                    Polyline.StrokeColor = Color.FromArgb(67, 166, 61);
                    break;
                case "J":
                    Polyline.StrokeColor = Color.FromArgb(249, 213, 0);
                    break;
                case "R":
                    Polyline.StrokeColor = Color.FromArgb(187, 30, 16);
                    break;
            }
            
            // Geometry coordinates hold longitude in X and latitude in Y, so they are swapped into
            // the map's latitude-first Position.
            foreach (var c in LineString.Coordinates)
            {
                Polyline.Positions.Add(new Xamarin.Forms.GoogleMaps.Position(c.Y, c.X));
            }
        }

        /// <summary>
        /// Starts empty, and the constructor does not fill it.
        /// </summary>
        public List<Xamarin.Essentials.Location> Points { get; private set; } = new List<Xamarin.Essentials.Location>();
        public string Zone { get; private set; }
        public LineString LineString { get; }

        public Xamarin.Forms.GoogleMaps.Polyline Polyline { get; private set; }
    }
}
