/*
 * Draws a bike route from the user's location to a given position and frames the map around it.
 * SetRoute gets the route from the route service resolved through the service locator and turns
 * its coordinates into a polyline. It then passes the route's envelope and that polyline to
 * CenterMap on the main thread. CenterMap zooms to the envelope and adds the polyline.
 * CreatePinItemTemplate builds pins whose position, visibility, label and icon are bound to each
 * item.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommonServiceLocator;
using Braverix.MTicket.Shared.Itinerary;
using MobileTicket.Forms.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.GoogleMaps;
using Task = System.Threading.Tasks.Task;

namespace MobileTicket.Forms.Content.Views.Home
{
    public partial class HomePageMapView : ContentPage
    {
        public async Task SetRoute(Location userLocation, Position position)
        {
            var route = await ServiceLocator.Current
                .GetInstance<IRouteCalculationService>()
                .GetRoute(userLocation.Latitude, userLocation.Longitude, position.Latitude, position.Longitude,
                    RouteProfile.Bike);

            // When no route comes back, the method ends without touching the map.
            if (route != null)
            {
                // Select is lazy, so the coordinates are only read when the loop below fills the
                // polyline.
                var positions = route.Coordinates.Select((x) => new Position(x.Latitude, x.Longitude));
                var trip = new Polyline {StrokeColor = Color.FromHex("996D3E91"), StrokeWidth = 5};
                foreach (var pos in positions)
                    trip.Positions.Add(pos);

                // Map changes are posted to the main thread, since the code after the await is not
                // guaranteed to run there.
                Device.BeginInvokeOnMainThread(() =>
                {
                    CenterMap(route.EnvelopePosition, trip: trip);
                });
            }
        }

        /// <summary>
        /// Shows the whole box given by its corners, with 100 m to spare around it, and draws the
        /// trip on top of the map when one is given.
        /// </summary>
        private void CenterMap(IEnumerable<Position> envelope, Polyline trip = null)
        {
            // The first and last envelope positions are taken as opposite corners, and the centre
            // is their plain average: corners (10, 20) and (12, 24) give (11, 22).
            var southWest = envelope.First();
            var northEast = envelope.Last();
            var center = new Position((southWest.Latitude + northEast.Latitude) / 2, (southWest.Longitude + northEast.Longitude) / 2);
            // Half the diagonal of the box, in metres, reaches every corner from its centre.
            var radius = new Location(southWest.Latitude, southWest.Longitude).CalculateDistance(northEast.Latitude, northEast.Longitude, DistanceUnits.Kilometers) * 1000 / 2;

            // A 1 km diagonal gives a 500 m radius, which becomes a 600 m span.
            HomePageMap.MoveToRegion(MapSpan.FromCenterAndRadius(center, Distance.FromMeters(radius + 100)));

            // Each call adds one more polyline, and none is removed here.
            if (trip != null)
                HomePageMap.Polylines.Add(trip);
        }

        // Template of the pins shown on the map
        private DataTemplate CreatePinItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var pin = new Pin();
                pin.SetBinding(Pin.PositionProperty, new Binding("Position"));
                pin.SetBinding(Pin.IsVisibleProperty, new Binding("IsVisible"));
                pin.SetBinding(Pin.LabelProperty, new Binding("Label"));
                pin.SetBinding(Pin.IconProperty, new Binding("Icon"));
                return pin;
            });
        }
    }
}
