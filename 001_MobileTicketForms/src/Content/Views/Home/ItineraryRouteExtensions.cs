using System.Collections.Generic;
using System.Linq;
using MobileTicket.Forms.Services;
using Xamarin.Forms.GoogleMaps;

namespace MobileTicket.Forms.Content.Views.Home
{
    public static class ItineraryRouteExtensions
    {
        extension(ItineraryRoute route)
        {
            /// <summary>
            /// South-west then north-east corner of the smallest box holding every point of the
            /// route; throws when the route has no coordinates.
            /// </summary>
            public IEnumerable<Position> EnvelopePosition => new[]
            {
                new Position(route.Coordinates.Min(x => x.Latitude), route.Coordinates.Min(x => x.Longitude)),
                new Position(route.Coordinates.Max(x => x.Latitude), route.Coordinates.Max(x => x.Longitude))
            };
        }
    }
}
