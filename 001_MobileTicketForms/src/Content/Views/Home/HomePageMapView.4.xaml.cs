/*
 * Drives the filter bar of a map home page: picking a pin type resets every filter's colour, hides
 * the contextual button and lowers the quick-access menu, then the matching Display…Async method
 * highlights that filter, shows its buttons, raises the menu again and hides advertising. Raising
 * and lowering move the centre-me pin and the quick-access menu together and change the map's
 * bottom padding between 190 and 260. The padding change is animated on Android and set at once
 * elsewhere.
 */
using System.Threading.Tasks;
using MobileTicket.Forms.Content.Models;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace MobileTicket.Forms.Content.Views.Home
{
    public partial class HomePageMapView : Xamarin.Forms.ContentPage
    {
        /// <summary>
        /// Public, static and not readonly, so every page instance shares this one value and any
        /// code can reassign it.
        /// </summary>
        public static Position DefaultPosition = new Position(43.610809, 3.876648);
        #region Private members

        /// <summary>
        /// State of the bottom <see cref="RowDefinition"/> of the <see cref="ContextualMenu"/>.
        /// </summary>
        private class LockState
        {
            /// <summary>
            /// The position.
            /// </summary>
            public int Position { get; set; }

            /// <summary>
            /// The value of the lock state.
            /// </summary>
            public double Value { get; set; }

            /// <summary>
            /// Whether the row's height Is proportional.
            /// </summary>
            public bool IsProportional { get; set; }
        }

        #region Contextual Buttons
        private async Task DisplayBikeRentalContextualButtonAsync()
        {
            // The pin type is stored before any button is shown, so later handlers see the filter
            // that is now selected.
            displayedType = HomePagePinType.BikeRental;
            // A darker orange than the default "#ee7c11" that SelectFilterAsync restores, which
            // marks this filter as active.
            BikeRentalFilter.BackgroundColor = Color.FromHex("#a7570c");
            ContextualButton.IsVisible = true;
            BikeTicketButtonOpen.IsVisible = true;
            QuickAccessMenuUp();
            await HideAdvertisingAsync(true);
        }
        private async Task DisplayParkingContextualButtonAsync()
        {
            displayedType = HomePagePinType.StreetParking;
            StreetParkingFilter.BackgroundColor = Color.DarkGray;
            ContextualButton.IsVisible = true;
            StreetParkingButtonOpenGroup.IsVisible = true;
            // The open button is visible as part of its group but disabled here; nothing in this
            // method enables it.
            StreetParkingButtonOpen.IsEnabled = false;
            QuickAccessMenuUp();

            await HideAdvertisingAsync(true);
        }
        private async Task DisplayPmrParkingContextualButtonAsync()
        {
            displayedType = HomePagePinType.ParkingPMR;
            ParkingPmrFilter.BackgroundColor = Color.DarkGray;
            NavigatePmrButtonOpenGroup.IsVisible = true;
            ParkingPmrButtonOpen.IsVisible = true;
            ContextualButton.IsVisible = true;
            QuickAccessMenuUp();

            await HideAdvertisingAsync(true);
        }
        private async Task DisplayTravelStationsContextualButtonAsync()
        {
            // These changes are queued on the main thread and may run after the code below,
            // including QuickAccessMenuUp, has already started.
            Device.BeginInvokeOnMainThread(() =>
            {
                displayedType = HomePagePinType.Transport;
                TravelFilter.BackgroundColor = Color.FromHex("#5e367d");
                ContextualButton.IsVisible = true;
                TransportTicketButtonOpen.IsVisible = true;
            });
            // When a quick-access contract exists, the quick-access ticket button is shown instead
            // of "my tickets"; otherwise the reverse.
            if (_vm.QuickAccessContract != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    TransportTicketQuickAccessButtonOpen.IsVisible = true;
                    TransportTicketMyTicketsButtonOpen.IsVisible = false;
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    TransportTicketQuickAccessButtonOpen.IsVisible = false;
                    TransportTicketMyTicketsButtonOpen.IsVisible = true;
                });
            }
            QuickAccessMenuUp();

            await HideAdvertisingAsync(true);
        }
        #endregion

        /// <summary>
        /// Resets all four filter colours first so only the chosen one ends up highlighted. Street
        /// parking is the only case that skips DisplayTramwayLines, and an unmatched type clears
        /// every filter.
        /// </summary>
        private async Task SelectFilterAsync(HomePagePinType selectedFilter)
        {
            TravelFilter.BackgroundColor = Color.FromHex("#6D3E91");
            BikeRentalFilter.BackgroundColor = Color.FromHex("#ee7c11");
            ParkingPmrFilter.BackgroundColor = Color.White;
            StreetParkingFilter.BackgroundColor = Color.White;
            QuickAccessMenuDown();
            HideContextualButton();

            switch (selectedFilter)
            {
                case HomePagePinType.Transport:
                    DisplayTramwayLines();
                    await DisplayTravelStationsContextualButtonAsync();
                    break;
                case HomePagePinType.BikeRental:
                    DisplayTramwayLines();
                    await DisplayBikeRentalContextualButtonAsync();
                    break;
                case HomePagePinType.BeachBikeRental:
                    DisplayTramwayLines();
                    await DisplayBeachBikeRentalContextualButtonAsync();
                    break;
                case HomePagePinType.ParkingPMR:
                    DisplayTramwayLines();
                    await DisplayPmrParkingContextualButtonAsync();
                    break;
                case HomePagePinType.StreetParking:
                    await DisplayParkingContextualButtonAsync();
                    break;
                default:
                    DisplayTramwayLines();
                    ClearAllFilter();
                    break;
            }
        }

        private void CenterMePinQuickAccessUP()
        {
            // Lifts the pin 70 units while the menu returns to its resting offset of 0, the
            // inverse of the 70-unit drop in CenterMePinQuickAccessDown.
            CenterMePinLayout.TranslateTo(0, -70, 250, Easing.Linear);
            QuickAccessMenu.TranslateTo(0, 0, 250, Easing.SpringIn);

            if (Device.RuntimePlatform == Device.Android && HomePageMap?.Padding != null)
            {
                // Animates the map's bottom padding from 190 to 260 over 250 ms with 16 ms frames;
                // the named handle lets a later commit with the same name replace it.
                new Animation(v =>
                {
                    HomePageMap.Padding = new Thickness(0, 0, 0, v);
                }, 190, 260).Commit(this, "GooglePaddingAnimationUp", 16, 250, Easing.Linear);
            }
            else
            {
                HomePageMap.Padding = new Thickness(0, 0, 0, 260);
            }
        }
        private void CenterMePinQuickAccessDown()
        {
            // Gap kept between the pin and the menu. For example, on Android with MainContent
            // height 800 and menu height 120, the pin's Y is 800 − 120 − 30 = 650.
            var HEIGHT = Device.RuntimePlatform == Device.Android ? 30 : 50;
            // Before the page has been laid out its height is not positive, so the pin bounds are
            // left as they are rather than computed from meaningless sizes.
            if (MainContent.Height > 0)
            {
                AbsoluteLayout.SetLayoutBounds(CenterMePinLayout, new Rectangle(.95, MainContent.Height - QuickAccessMenu.Height - HEIGHT, 60, 60));
                CenterMePinLayout.TranslateTo(0, 0, 250, Easing.Linear);
            }
            // Pushes the menu 70 units down, partly off its resting place, while the pin is moved
            // back to its laid-out position.
            QuickAccessMenu.TranslateTo(0, 70, 250, Easing.SpringOut);
            if (Device.RuntimePlatform == Device.Android && HomePageMap?.Padding != null)
            {
                // Mirrors the upward animation, shrinking the padding from 260 back to 190 under
                // its own animation name.
                new Animation(v =>
                {
                    HomePageMap.Padding = new Thickness(0, 0, 0, v);
                }, 260, 190).Commit(this, "GooglePaddingAnimationDown", 16, 250, Easing.Linear);
            }
            else
            {
                HomePageMap.Padding = new Thickness(0, 0, 0, 190);
            }
        }
        #endregion

    }
}
