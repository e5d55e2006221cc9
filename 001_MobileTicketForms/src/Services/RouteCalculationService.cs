/*
 * Requests a route between two coordinates from the server's itinerary endpoint and deserializes
 * it into ItineraryRoute, whose envelope gives map bounds. Any failure yields null instead of an
 * exception.
 */
using System.Linq;
using MobileTicket.Forms.Infrastructure.Http;
using Braverix.MTicket.Shared.Itinerary;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace MobileTicket.Forms.Services
{
    /// <summary>
    /// Shape of the itinerary response as deserialized from JSON; Distance and Duration are kept
    /// exactly as received.
    /// </summary>
    public class ItineraryRoute
    {
        public IEnumerable<CoordinatePoint> Coordinates { get; set; }
        public double Distance { get; set; }
        public TimeSpan Duration { get; set; }

        /// <summary>
        /// South-west then north-east corner of the smallest box holding every point of the
        /// route; throws when the route has no coordinates.
        /// </summary>
        public IEnumerable<Xamarin.Forms.GoogleMaps.Position> EnvelopePosition => new[]
        {
            new Xamarin.Forms.GoogleMaps.Position(Coordinates.Min(x => x.Latitude), Coordinates.Min(x => x.Longitude)),
            new Xamarin.Forms.GoogleMaps.Position(Coordinates.Max(x => x.Latitude), Coordinates.Max(x => x.Longitude))
        };
    }
    /// <summary>
    /// Latitude and longitude are fixed by the constructor, since both setters are private.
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
    }
    public class RouteCalculationService : IRouteCalculationService
    {
        private readonly IProvideHttpClient _provideHttpClient;

        public RouteCalculationService(IProvideHttpClient provideHttpClient)
        {
            _provideHttpClient = provideHttpClient;
        }

        /// <summary>
        /// Returns null when no HTTP client is available, when the response is anything but 200, or
        /// when any exception occurs; exceptions are reported to App Center. The call uses
        /// CancellationToken.None, so it cannot be cancelled.
        /// </summary>
        public async Task<ItineraryRoute> GetRoute(double fromLatitude, double fromLongitude, double toLatitude, double toLongitude, RouteProfile mode)
        {
            try
            {
                using (HttpClient client = await _provideHttpClient.GetClientAsync(CancellationToken.None))
                {
                    if (client == null)
                    {
                        return null;
                    }

                    // Forces a dot as the decimal separator so the query stays valid under
                    // cultures that use a comma, giving 50.85 rather than 50,85. The profile is
                    // sent as the enum member's name.
                    NumberFormatInfo nfi = new NumberFormatInfo { NumberDecimalSeparator = "." };
                    var result = await client.GetAsync($"api/itinerary?start-latitude={fromLatitude.ToString(nfi)}&start-longitude={fromLongitude.ToString(nfi)}&end-latitude={toLatitude.ToString(nfi)}&end-longitude={toLongitude.ToString(nfi)}&profile={mode}", CancellationToken.None);
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        return await result.DeserializeJsonAsAsync<ItineraryRoute>();
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return null;
        }
    }
}
