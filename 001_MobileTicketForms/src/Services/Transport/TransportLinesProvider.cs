/*
 * Builds the coloured transport-line polylines for the map from a bundled JSON asset and loads
 * them lazily on first use. GetPolylines runs Initialize when the list is empty. Initialize parses
 * each entry of "features" into a colour and a list of positions, then turns each into a Polyline
 * that is appended to the shared list.
 */
using MobileTicket.Forms.Images;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace MobileTicket.Forms.Services.Transport
{
    public class TransportLinesProvider : ITransportLinesProvider
    {
        /// <summary>
        /// This list is the cache, and an empty list means it has not been loaded yet. If the asset
        /// has no features, it stays empty and the file is parsed again on every call.
        /// </summary>
        public List<Polyline> _polylines = new List<Polyline>();

        public List<Polyline> GetPolylines()
        {
            if (!_polylines.Any())
            {
                Initialize();
            }

            return _polylines;
        }

        private void Initialize()
        {
            using (var file = new StreamReader(MapAssetsProvider.LoadTransportLines()))
            {
                var jObject = JObject.Parse(file.ReadToEnd());

                // The colour comes from the hex string in the entry's properties. In each
                // coordinate pair, index 1 is read as latitude and index 0 as longitude. The
                // projection is lazy and only runs in the foreach below.
                var polylines = jObject["features"].Children()
                .Select(l => new
                {
                    StrokeColor = Color.FromHex(l["properties"]["Code_couleur"].ToString()),
                    Positions = new List<Position>(l["geometry"]["coordinates"].Children()
                        .Select(p => new Position(double.Parse(p[1].ToString()), double.Parse(p[0].ToString()))))
                });

                foreach (var polylineModel in polylines)
                {
                    // Every line gets the same stroke width of 2, and only the colour differs
                    // between lines.
                    var p = new Polyline
                    {
                        StrokeColor = polylineModel.StrokeColor,
                        StrokeWidth = 2
                    };

                    foreach (var position in polylineModel.Positions)
                    {
                        p.Positions.Add(position);
                    }

                    _polylines.Add(p);
                }
            }
        }
    }
}
