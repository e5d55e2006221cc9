/*
 * Event handlers for the home map page that turn search-bar input and taps into map moves or
 * view-model commands. Both search handlers ask the view model for a place, then select the pin at
 * the same position and zoom the map to it. Tap and filter handlers run a short scale animation
 * and execute a command on BindingContext, which must be a HomePageMapViewModel or the cast
 * throws.
 */
using System;
using System.Linq;
using Xamarin.Essentials;
using MobileTicket.Forms.Content.ViewModels.HomePageMap;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.GoogleMaps;
using Polly;

namespace MobileTicket.Forms.Content.Views.Home
{
    public partial class HomePageMapView : ContentPage
    {
        /// <summary>
        /// Runs on each text change; a null result from SearchStreetParking leaves the map
        /// untouched.
        /// </summary>
        void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is SearchBar searchBar)
            {
                Place selected = _vm.SearchStreetParking(e.NewTextValue);
                if (selected != null)
                {
                    
                    // FirstOrDefault sets SelectedPin to null when no pin has exactly this
                    // position, which clears any earlier selection.
                    HomePageMap.SelectedPin = HomePageMap.Pins.FirstOrDefault(x => x.Position == selected.Position);
                    HomePageMap.MoveToRegion(MapSpan.FromCenterAndRadius(selected.Position, Distance.FromMeters(100)));
                    StreetParkingSearchBar.Unfocus();
                }
                
            }
        }

        /// <summary>
        /// Same select-and-zoom as the text handler, but the place comes from FindStreetParking on
        /// the full text when search is submitted.
        /// </summary>
        private void SearchBar_OnSearchButtonPressed(object sender, EventArgs e)
        {
            if (sender is SearchBar sb)
            {
                Place selected = _vm.FindStreetParking(sb.Text);
                if (selected != null)
                {
                    
                    HomePageMap.SelectedPin = HomePageMap.Pins.FirstOrDefault(x => x.Position == selected.Position);
                    HomePageMap.MoveToRegion(MapSpan.FromCenterAndRadius(selected.Position, Distance.FromMeters(100)));
                    StreetParkingSearchBar.Unfocus();
                }

            }
        }

        private async void AdvertisingTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (sender is StackLayout sl)
            {
                // Two 50 ms steps shrink and restore the image; the command runs only after both
                // finish.
                await PassInfoImage.ScaleTo(0.9, 50);
                await PassInfoImage.ScaleTo(1, 50);
                ((HomePageMapViewModel)BindingContext).GoToResidentRequestCommand.Execute(null);
            }
        }

        private async void PnRBleAccessFilter_Clicked(object sender, EventArgs e)
        {
            // Here the command runs between the shrink and the restore, so the image returns to
            // full size after the command has started.
            await ParkAndRideFilter.ScaleTo(0.9, 100);
            ((HomePageMapViewModel)BindingContext).GoToPnRBleAccessCommand.Execute(null);
            await ParkAndRideFilter.ScaleTo(1, 50);
        }

        private async void BikeParkBleAccessFilter_Clicked(object sender, EventArgs e)
        {
            await BikeParkFilter.ScaleTo(0.9, 100);
            ((HomePageMapViewModel)BindingContext).GoToBikeParkBleAccessCommand.Execute(null);
            await BikeParkFilter.ScaleTo(1, 50);
        }

        private void PatrimonyFilter_Clicked(object sender, EventArgs e)
        {
            ((HomePageMapViewModel)BindingContext).GoToPatrimonyCommand.Execute(null);
        }
    }
}
