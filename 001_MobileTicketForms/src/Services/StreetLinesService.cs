/*
 * Reads the street parking lines asset as GeoJSON and turns each line feature that carries a zone
 * into a Street labelled with the first letter of that zone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MobileTicket.Forms.Images;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using Xamarin.Essentials;

namespace MobileTicket.Forms.Services
{
    public class StreetLinesService : IStreetLineService
    {
        public List<Street> GetStreets()
        {
            using (var sr = new StreamReader(MapAssetsProvider.LoadStreetParkingLines()))
            {
                var str = sr.ReadToEnd();

                var streets = new List<Street>();

                var features = new GeoJsonReader().Read<FeatureCollection>(str);

                foreach (IFeature feature in features)
                {
                    var street = string.Empty;

                    if (feature.Attributes.Exists("ZONE"))
                    {
                        var zoneAttribute = feature.Attributes["ZONE"] as string;
                        // A missing, non-string or empty ZONE leaves the label empty and the
                        // feature is skipped below; a value of "blue" gives "B".
                        if (zoneAttribute?.Length > 0)
                        {
                            street = zoneAttribute.Substring(0, 1).ToUpper();
                        }
                    }
                    
                    if (!string.IsNullOrEmpty(street))
                    {
                        // Features with any other geometry type, such as points or multi-line
                        // strings, are dropped.
                        if (feature.Geometry is LineString lineString)
                        {
                            var stret = new Street(street, lineString);
                            foreach (var point in lineString.Coordinates)
                            {
                                // GeoJSON stores X as longitude and Y as latitude, while Location
                                // takes latitude first, hence the swap.
                                stret.Points.Add(new Xamarin.Essentials.Location(point.Y, point.X));
                            }

                            streets.Add(stret);
                        }
                    }
                }

                return streets;
            }
        }
    }
}
