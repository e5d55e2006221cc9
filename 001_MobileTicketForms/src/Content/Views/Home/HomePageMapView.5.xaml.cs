using System.Linq;
using System.Threading.Tasks;
using CommonServiceLocator;
using MobileTicket.Forms.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.GoogleMaps;
using Task = System.Threading.Tasks.Task;

namespace MobileTicket.Forms.Content.Views.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePageMapView : ContentPage
    {
        /// <summary>
        /// Asks the route service for a bike route from the user's location to the chosen point and
        /// draws it. If the service returns null, nothing is drawn and the map is left as it was.
        /// </summary>
        public async Task MakeItineraryRouteForUserPosition(Location userLocation, Position position)
        {
            var route = await ServiceLocator.Current
                .GetInstance<IRouteCalculationService>()
                .GetRoute(userLocation.Latitude, userLocation.Longitude, position.Latitude, position.Longitude,
                    RouteProfile.Bike);

            if (route != null)
            {
                // The projection is lazy and is enumerated only once, by the loop below.
                var positions = route.Coordinates.Select((x) => new Position(x.Latitude, x.Longitude));
                // FromHex reads eight digits as AARRGGBB, so alpha 0x99 (153/255) gives a stroke
                // about 60% opaque that lets map labels show through.
                var trip = new Polyline {StrokeColor = Color.FromHex("996D3E91"), StrokeWidth = 5};
                foreach (var pos in positions)
                    trip.Positions.Add(pos);

                // Map updates are posted to the main thread because the await above may resume
                // elsewhere.
                Device.BeginInvokeOnMainThread(() =>
                {
                    CenterMap(route.EnvelopePosition, trip: trip);
                });
            }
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
