/*
 * Handles the home map page's interactions: filter buttons that choose which kind of place is
 * shown, camera moves, the draggable contextual menu, the flyout menu, ticket activations, and
 * location and navigation commands. The shared field displayedType holds the active filter. Each
 * filter handler resets the buttons, toggles that field, hides every pin and then asks the view
 * model to load and show the places near the camera. DisplayAssets is the common path for showing
 * pins, both after a filter change and when the camera settles, and it shows nothing below zoom
 * 14. The contextual menu moves between lock steps taken from LockStates for the current filter,
 * with the current step kept in selectedStateStep.
 */
using System;
namespace MobileTicket.Forms.Content.Views.Home
{
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Essentials = Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.GoogleMaps;
    using Xamarin.Forms.Xaml;
    using System.Collections.Generic;
    using Lottie.Forms;
    using CommonServiceLocator;
    using MobileTicket.Forms.Content.Models;
    using MobileTicket.Forms.Content.ViewModels.HomePageMap;
    using MobileTicket.Forms.Content.Views.ETickets;
    using MobileTicket.Forms.Content.Views.ParkingTickets;
    using MobileTicket.Forms.Localisation;
    using MobileTicket.Forms.Services;
    using Xamarin.Essentials;
    using Microsoft.AppCenter.Analytics;
    using NetTopologySuite.Geometries;
    using Position = Xamarin.Forms.GoogleMaps.Position;
    using Microsoft.AppCenter.Crashes;
    using Braverix.MTicket.Shared.Transport;

    public partial class HomePageMapView : ContentPage
    {
        /// <summary>
        /// Toggles the beach bike rental filter. The filter only works between two fixed moments;
        /// at any other time it shows an alert and changes nothing.
        /// </summary>
        private async void BeachBikeRentalFilter_Clicked(object sender, EventArgs e)
        {
            var now = DateTimeOffset.UtcNow;
            // Both bounds carry a +2 hour offset, so the comparison with UTC now is made in
            // absolute time.
            var startDate = new DateTimeOffset(2021, 6, 1, 0, 0, 0, TimeSpan.FromHours(2));
            var endDate = new DateTimeOffset(2021, 8, 31, 0, 0, 0, TimeSpan.FromHours(2));

            if (now < startDate || now > endDate)
            {
                await DisplayAlert("", Translations.HOMEVIEW_BEACHBIKE_TIMEOUT, Translations.GLOBAL_ERRORMODAL_RETURN);
                return;
            }

            // Lines drawn under the street parking, PMR parking or bike rental filters are removed
            // before the filter changes.
            if (displayedType == HomePagePinType.StreetParking || displayedType == HomePagePinType.ParkingPMR || displayedType == HomePagePinType.BikeRental)
                HomePageMap.Polylines.Clear();

            await UnscaleButtons();

            var button = sender as ImageButton;
            
            // Pressing the active filter again turns filtering off (None). Otherwise this filter
            // becomes active and its button shrinks to 90% over 100 ms to mark it as selected;
            // UnscaleButtons has already reset the other buttons.
            if (displayedType == HomePagePinType.BeachBikeRental)
                displayedType = HomePagePinType.None;
            else
            {
                displayedType = HomePagePinType.BeachBikeRental;
                await button.ScaleTo(0.9, 100, null);
            }

            await SelectFilterAsync(displayedType);

            // Every visible pin is hidden first, so only pins for the new filter appear
            // afterwards.
            HideAssets();

            if (displayedType != HomePagePinType.None)
            {
                // The returned place may be null. When it is not, the map is centred 100 m around
                // it once the pins are shown.
                var place = _vm.LoadBeachBikeStation(new List<Place>());

                // Refreshes the ticket state before the pins appear, so the bike ticket button
                // already shows the right label.
                await CheckPendingTicket();

                DisplayAssets(new Essentials.Location(HomePageMap.CameraPosition.Target.Latitude, HomePageMap.CameraPosition.Target.Longitude), HomePageMap.CameraPosition.Zoom);

                if (place != null)
                    HomePageMap.MoveToRegion(MapSpan.FromCenterAndRadius(place.Position, Distance.FromMeters(100)));
            }
        }

        /// <summary>
        /// Sets the bike ticket button to "buy" or "show" depending on whether an activation
        /// exists. The provider is refreshed at most once a minute, tracked through LastTicketSync.
        /// </summary>
        private async Task CheckPendingTicket()
        {
            var _ticketProvider = ServiceLocator.Current.GetInstance<IProvideBikeRentalTicketActivations>();

            if (DateTime.Now - LastTicketSync > TimeSpan.FromMinutes(1))
            {
                await _ticketProvider.RefreshAsync(System.Threading.CancellationToken.None, false);
                LastTicketSync = DateTime.Now;
            }

            // A null result from Get means no activation is held, so the button offers to buy a
            // ticket.
            if (_ticketProvider.Get() == null)
                BikeTicketButtonOpen.Text = Translations.BIKELOCATIONMAPBACKDROPVIEW_BUYTICKET;
            else
                BikeTicketButtonOpen.Text = Translations.BIKELOCATIONMAPBACKDROPVIEW_SHOWTICKET;
        }

        private async void ParkingPmrFilter_Clicked(object sender, EventArgs e)
        {

            if (displayedType == HomePagePinType.StreetParking || displayedType == HomePagePinType.ParkingPMR || displayedType == HomePagePinType.BikeRental)
                HomePageMap.Polylines.Clear();

            await UnscaleButtons();

            var button = sender as ImageButton;

            if (displayedType == HomePagePinType.ParkingPMR)
                displayedType = HomePagePinType.None;
            else
            {
                displayedType = HomePagePinType.ParkingPMR;
                await button.ScaleTo(0.9, 100, null);
            }

            await SelectFilterAsync(displayedType);

            HideAssets();

            // The continuation runs on the captured UI context once the load task ends, so
            // DisplayAssets updates the map on the UI thread.
            if (displayedType != HomePagePinType.None)
                await _vm.LoadPmrParkings().ContinueWith((t) => DisplayAssets(new Essentials.Location(HomePageMap.CameraPosition.Target.Latitude, HomePageMap.CameraPosition.Target.Longitude), HomePageMap.CameraPosition.Zoom), TaskScheduler.FromCurrentSynchronizationContext());
        }

        private async void StreetParkingFilter_Clicked(object sender, EventArgs e)
        {
            if (displayedType == HomePagePinType.StreetParking || displayedType == HomePagePinType.ParkingPMR || displayedType == HomePagePinType.BikeRental)
                HomePageMap.Polylines.Clear();

            await UnscaleButtons();

            var button = sender as ImageButton;

            if (displayedType == HomePagePinType.StreetParking)
                displayedType = HomePagePinType.None;
            else
            {
                displayedType = HomePagePinType.StreetParking;
                await button.ScaleTo(0.9, 100, null);
            }

            await SelectFilterAsync(displayedType);

            HideAssets();

            // Same as the PMR filter, except that the street parking lines near the camera are
            // drawn as well once the load ends.
            if (displayedType != HomePagePinType.None)
                await _vm.LoadStreetParkings()
                   .ContinueWith((t) =>
                   {
                       DisplayAssets(new Essentials.Location(HomePageMap.CameraPosition.Target.Latitude, HomePageMap.CameraPosition.Target.Longitude),
                                HomePageMap.CameraPosition.Zoom);
                       DisplayStreetParkingLines();
                   }, TaskScheduler.FromCurrentSynchronizationContext());


        }

        /// <summary>
        /// Draws only the street parking lines within about 400 m of the camera target.
        /// NetTopologySuite measures distance in degrees here, because the point is built as
        /// (longitude, latitude). Multiplying by 111195, about the metres in one degree of arc on
        /// the Earth, turns that into metres. For example, 0.003° gives about 334 m and is kept,
        /// while 0.004° gives about 445 m and is dropped. Lines with no positions are skipped. The
        /// map's polylines are cleared and refilled on the main thread.
        /// </summary>
        private void DisplayStreetParkingLines()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var lines = _vm.StreetParkingLines.Where(x => x.LineString.Distance(new NetTopologySuite.Geometries.Point(HomePageMap.CameraPosition.Target.Longitude,
                                                HomePageMap.CameraPosition.Target.Latitude)) * 111195 < 400)
                .Where(x => x.Polyline.Positions.Any()).Select(x => x.Polyline).ToList();
                HomePageMap.Polylines.Clear();
                foreach (var line in lines)
                    HomePageMap.Polylines.Add(line);
            });
        }

        /// <summary>
        /// Only pins that are visible are changed; the pins stay in the view model's list.
        /// </summary>
        private void HideAssets()
        {
            foreach (Place pin in _vm.MapPins.Where(x => x.IsVisible))
                pin.IsVisible = false;
        }

        /// <summary>
        /// _oldTarget and _oldZoom hold the camera position for which pins were last shown.
        /// </summary>
        private void MapCameraIdled(object sender, CameraIdledEventArgs e)
        {
            var main = new Essentials.Location(_oldTarget.Latitude, _oldTarget.Longitude);
            var newPosition = new Essentials.Location(e.Position.Target.Latitude, e.Position.Target.Longitude);
            // Pins are reloaded only after the camera target moves at least 0.05 km (50 m), which
            // avoids a reload on every small pan, or after a zoom, which may cross the zoom 14
            // under which no pins are shown.
            if (newPosition.CalculateDistance(main, Essentials.DistanceUnits.Kilometers) >= 0.05 || e.Position.Zoom != _oldZoom)
            {
                // These are stored before the reload, so the next camera move is measured from
                // this position.
                _oldTarget = e.Position.Target;
                _oldZoom = e.Position.Zoom;
                DisplayAssets(new Essentials.Location(_oldTarget.Latitude, _oldTarget.Longitude),
                    e.Position.Zoom);
            }
        }

        /// <summary>
        /// Shows the pins of the active filter around mapLocation. Below zoom 14 every pin is
        /// hidden instead. With the default arguments (zoom 1) a call only hides pins.
        /// </summary>
        private void DisplayAssets(Essentials.Location mapLocation = null, double positionZoom = 1)
        {
            if (positionZoom < 14)
            {
                HideAssets();
                return;
            }

            // The view model adds the pins of displayedType near the location. Street parking
            // lines depend on the camera target, so they are redrawn here too.
            _vm.AddPinsInZone(mapLocation, displayedType);

            if (displayedType == HomePagePinType.StreetParking)
                DisplayStreetParkingLines();
        }


        public double FrameVisibleHeight { get; set; }

        /// <summary>
        /// While dragging, the contextual menu follows the finger. On release it snaps to the next
        /// lock step in the drag direction.
        /// </summary>
        private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Running:
                    {
                        isSwipeUp = e.TotalY < 0;

                        // The offset is clamped between -0.75 × page height and 0. For a page 800
                        // high, y + TotalY = -700 becomes -600, and +50 becomes 0.
                        var ty = Math.Max(Math.Min(0, y + e.TotalY), -Math.Abs((this.Height * 0.25) - this.Height));

                        ContextualMenu.TranslateTo(ContextualMenu.X, ty, 20, Easing.Linear);
                    }
                    break;
                case GestureStatus.Completed:
                    // y takes the menu's translation at release and is read again after the snap
                    // animation starts, because TranslateTo is not awaited.
                    y = ContextualMenu.TranslationY;

                    // The lock state's size is capped at 1000 and the menu is moved to that
                    // positive translation. For example, a lock value of 400 moves it to 400, and
                    // 1200 moves it to 1000.
                    var targetTranslationY = Math.Max(Math.Min(0, -1000), -Math.Abs(getClosestLockState(e.TotalY + y, isSwipeUp)));
                    ContextualMenu.TranslateTo(ContextualMenu.X, -targetTranslationY, 250, isSwipeUp ? Easing.SpringIn : Easing.SpringOut);

                    ContextualMenu.Unfocus();
                    y = ContextualMenu.TranslationY;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A tap opens the menu when no step is selected or the first step (position 0) is
        /// selected, and hides it otherwise.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (selectedStateStep == null || selectedStateStep.Position == 0)
            {
                DisplayContextualMenu();
            }
            else
            {
                HideContextualMenu();
            }

        }

        /// <summary>
        /// Nothing is shown when no filter is active. Otherwise the menu slides to 10 units above
        /// its resting place.
        /// </summary>
        private void DisplayContextualMenu()
        {
            if (displayedType == HomePagePinType.None)
                return;

            ContextualMenu.TranslateTo(ContextualMenu.X, -10, 250, Easing.SpringOut);
        }

        /// <summary>
        /// Slides the menu below its own height plus 70, out of view. Nothing happens when no
        /// filter is active.
        /// </summary>
        private async void HideContextualMenu()
        {
            if (displayedType == HomePagePinType.None)
                return;

            await ContextualMenu.TranslateTo(ContextualMenu.X, ContextualMenu.Height + 70, 250, Easing.SpringOut);
        }

        /// <summary>
        /// Moves selectedStateStep to the nearest step of the current filter, above the current one
        /// on a swipe up and below it on a swipe down. The current step is kept when no such step
        /// exists, and selectedStateStep must already be set. The result depends only on the
        /// direction and the step, not on the TranslationY argument.
        /// </summary>
        public double getClosestLockState(double TranslationY, bool isSwipeUp)
        {
            var values = LockStates[displayedType];
            var actual = selectedStateStep.Position;

            if (isSwipeUp)
            {
                var lockState = values.OrderBy(x => x.Position).FirstOrDefault(x => x.Position > actual);

                if (lockState != null)
                    selectedStateStep = lockState;
            }
            else
            {
                var lockState = values.OrderByDescending(x => x.Position).FirstOrDefault(x => x.Position < actual);

                if (lockState != null)
                    selectedStateStep = lockState;
            }

            // Position 1 uses the contextual button's height, so only the button stays visible.
            if (selectedStateStep.Position == 1)
                return ContextualButton.Height;

            if (selectedStateStep.IsProportional)
            {
                return getProportionCoordinate(selectedStateStep.Value);
            }

            return selectedStateStep.Value;
        }

        /// <summary>
        /// Turns a fraction into page units; with a page height of 800, 0.5 gives 400.
        /// </summary>
        public double getProportionCoordinate(double proportion)
        {
            return (proportion) * this.Height;
        }

        private void MenuButton_Clicked(object sender, EventArgs e)
        {
            ToggleFlyoutMenu();
        }

        /// <summary>
        /// When open, the flyout moves back to X = 1 and the menu button turns white. Otherwise it
        /// slides left by 85% of the page width and the button turns light grey. The flag is
        /// flipped after the animation starts.
        /// </summary>
        private void ToggleFlyoutMenu()
        {
            if (isFlyoutOpen)
            {
                FlyoutMenuContent.TranslateTo(1, FlyoutMenuContent.Y, 250, Easing.Linear);
                MenuBtn.BackgroundColor = Color.White;
            }
            else
            {
                FlyoutMenuContent.TranslateTo(-0.85 * Width, FlyoutMenuContent.Y, 250, Easing.SpringIn);
                MenuBtn.BackgroundColor = Color.LightGray;
            }

            isFlyoutOpen = !isFlyoutOpen;
        }

        /// <summary>
        /// While the flyout is open, the back button closes it and the event is consumed.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (isFlyoutOpen)
            {
                ToggleFlyoutMenu();
                return true;
            }

            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Brings every current activation up to date, then opens the pending ticket view modally
        /// with the first activation.
        /// </summary>
        private async void ActivationItem_Clicked(object sender, EventArgs e)
        {
            // _isRunningTicketSynthesis stops a second tap from starting another run while the
            // first is still awaiting services.
            if (_isRunningTicketSynthesis)
                return;

            _isRunningTicketSynthesis = true;

            var currentActivations = _vm.CurrentActivations;

            foreach (var activation in currentActivations)
            {
                if (activation is TravelProductActivatedModel travelProduct && !activation.IsExpired)
                {
                    // A travel ticket that has not expired but whose barcode has passed its expiry
                    // gets a new barcode. A null result marks the renewal as failed, and the old
                    // barcode is kept.
                    if (travelProduct.BarcodeExpirationDate != null && travelProduct.BarcodeExpirationDate < DateTimeOffset.Now)
                    {
                        var result = await ServiceLocator.Current.GetInstance<ITravelTicketService>()
                                              .RenewBarcodeAsync(travelProduct.ActivationId, System.Threading.CancellationToken.None);

                        if (result != null)
                        {
                            travelProduct.Barcode = result.Barcode;
                            travelProduct.BarcodeExpirationDate = result.BarcodeExpirationDate;
                        }
                        else
                            travelProduct.FailedRenew = true;
                    }
                }

                // Bike rentals are only refreshed when the network service reports internet
                // access.
                if (activation is BikeRentalProductActivatedModel bikeRentalProduct && ServiceLocator.Current.GetInstance<INetworkService>().HasInternet())
                {
                    bikeRentalProduct.BikeRentsEstimateAmount = await ServiceLocator.Current.GetInstance<IBikeRentalService>()
                                              .GetEstimateRentalAmount(System.Threading.CancellationToken.None);

                    // When no rental is pending anymore, the activation is marked done and
                    // expired, and the view model raises a change so bound lists update. Otherwise
                    // the pending bike count is taken from the service.
                    if (!await ServiceLocator.Current.GetInstance<IBikeRentalService>().IsTicketPending(System.Threading.CancellationToken.None))
                    {
                        bikeRentalProduct.IsRentalDone = true;
                        bikeRentalProduct.IsExpired = true;
                        _vm.RaisePropertyChanged("CurrentActivations");
                    }
                    else
                    {
                        var bikes = await ServiceLocator.Current.GetInstance<IBikeRentalService>()
                                              .GetBikes(System.Threading.CancellationToken.None);
                        bikeRentalProduct.BikeRentsPendingCount = bikes.Count();
                    }
                }
            }

            // The first activation of any type is used as the starting ticket; with no
            // activations, no view is opened.
            var firstTravelTicketActivation = _vm.CurrentActivations.FirstOrDefault();

            if (firstTravelTicketActivation != null)
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(new ETicketPendingView(firstTravelTicketActivation, _vm.CurrentActivations));

            // The loading page is hidden on the main thread after the modal view has been pushed.
            Device.BeginInvokeOnMainThread(() =>
            {
                ServiceLocator.Current.GetInstance<ILoadingPageService>().HideLoadingPage();
            });

            _isRunningTicketSynthesis = false;
        }

        /// <summary>
        /// When location permission is denied, offers to open the app settings. On Android with
        /// permission granted, it calls TurnOnAsync when GetGpsStatusAsync returns true. It then
        /// centres the map on the user in every case.
        /// </summary>
        private async void LocalizeMeButton_Clicked(object sender, EventArgs e)
        {
            var status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            if (status == PermissionStatus.Denied)
            {
                if (await DisplayAlert(Translations.GENERAL_MODAL_GPS_OFF, Translations.GENERAL_MODAL_GPS,
                    Translations.GENERAL_MODAL_YES, Translations.GENERAL_MODAL_NO))
                {
                    ServiceLocator.Current.GetInstance<ISystemActionsService>()
                     .OpenAppSettings();
                }
            }
            if (status == PermissionStatus.Granted && Device.RuntimePlatform == Device.Android)
            {
                var gpsService = (IGpsService)ServiceLocator.Current.GetInstance(typeof(IGpsService));

                if (await gpsService.GetGpsStatusAsync()) await gpsService.TurnOnAsync();
            }

            await FindMeAndCenterMap();
        }

        /// <summary>
        /// Requests location permission if needed, then refines a GPS fix and centres the map on
        /// each better reading.
        /// </summary>
        public async Task FindMeAndCenterMap()
        {
            PermissionStatus? status = null;

            try
            {
                status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

                if (status != PermissionStatus.Granted)
                {
                    // If the request is granted, the continuation calls this method again, and
                    // that call takes the granted path.
                    await Xamarin.Essentials.Permissions.RequestAsync<Permissions.LocationWhenInUse>().ContinueWith(async results =>
                    {
                        if (await results == PermissionStatus.Granted)
                        {
                            status = PermissionStatus.Granted;
                            await FindMeAndCenterMap();
                        }
                    });
                }

                if (status == PermissionStatus.Granted)
                {
                    // Accuracy starts at 2000 m, and the timeout doubles on each try: 1, 2, 4, 8
                    // and 16 s. After the 16 s try the timeout becomes 32 s, which ends the loop,
                    // so there are at most five tries. The loop also stops once a fix is accurate
                    // to 50 m or better.
                    var accuracy = 2000d;
                    var geolocationTimeOut = TimeSpan.FromSeconds(1);

                    while (accuracy > 50 && geolocationTimeOut.TotalSeconds < 30)
                    {
                        var gpsService = await Xamarin.Essentials.Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Best, geolocationTimeOut));
                        var location = gpsService;
                        geolocationTimeOut = TimeSpan.FromSeconds(geolocationTimeOut.TotalSeconds * 2);

                        // A fix is used only when it is better than the best so far. A fix with no
                        // accuracy value counts as 0, so it moves the map and ends the loop.
                        if (location == null || location.Accuracy >= accuracy)
                            continue;

                        accuracy = location.Accuracy.GetValueOrDefault();

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            HomePageMap.MoveToRegion(
                                MapSpan.FromCenterAndRadius(
                                    new Position(location.Latitude,
                                        location.Longitude),
                                    Distance.FromMeters(100)));

                            HomePageMap.MyLocationEnabled = true;

                            _vm.IsGpsActivated = true;
                        });

                    }

                    return;
                }

                // For a known status other than granted, shows the location error and closes the
                // current modal page.
                if (status != PermissionStatus.Unknown)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Translations.PARKINGLOCATIONMAPVIEWMODEL_LOCATIONERRORTITLE,
                            Translations.PARKINGLOCATIONMAPVIEWMODEL_LOCATIONERROR, Translations.PARKINGLOCATIONMAPVIEWMODEL_LOCATIONERRORRETURN);

                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();
                }

            }
            catch (FeatureNotEnabledException)
            {
            }
            catch (FeatureNotSupportedException)
            {
            }
            catch (Exception ex)
            {
                // Location-off and unsupported-feature errors end the method silently above. Any
                // other error is reported through App Center Crashes and not rethrown.
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Centres the map between the user and the pin position passed in, shows an estimated
        /// walking time and draws the route. It runs only when the parameter is a Position, GPS was
        /// activated earlier by FindMeAndCenterMap and permission is granted. Each read of the
        /// property builds a new Command.
        /// </summary>
        public ICommand BikeRentalCenterOnItineraryCommand => new Command(async pinPosition =>
        {
            if (pinPosition is Position position)
            {

                if (!_vm.IsGpsActivated) return;


                if (await Xamarin.Essentials.Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>() == PermissionStatus.Granted)
                {
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        var gpsService = (IGpsService)ServiceLocator.Current.GetInstance(typeof(IGpsService));
                        var gpsActive = await gpsService.GetGpsStatusAsync();
                        // On Android a GPS that is off ends the command here without drawing the
                        // route.
                        if (!gpsActive) return;
                    }

                    var userLocation = await Xamarin.Essentials.Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Best));

                    var distance = userLocation.CalculateDistance(new Essentials.Location(position.Latitude, position.Longitude), DistanceUnits.Kilometers);
                    // Walking time at 4 km/h: 2 km gives 2 / 4 × 60 = 30, shown as "30 min".
                    BikeRental.DurationText = $"{distance / 4 * 60:#### min}";
                    // The map centres on the midpoint of the two points. Its radius is the
                    // midpoint-to-user distance in metres plus 100, so both ends stay in view.
                    var line = new Position((userLocation.Latitude + position.Latitude) / 2, (userLocation.Longitude + position.Longitude) / 2);
                    var lineDistance = new Essentials.Location(line.Latitude, line.Longitude).CalculateDistance(userLocation.Latitude, userLocation.Longitude, DistanceUnits.Kilometers) * 1000;
                    HomePageMap.MoveToRegion(MapSpan.FromCenterAndRadius(line, Distance.FromMeters(lineDistance + 100)));
                    await SetRoute(userLocation, position);
                }
            }
        });

        /// <summary>
        /// Opens the device map app with driving directions to the selected pin; nothing happens
        /// when no pin is selected.
        /// </summary>
        public ICommand NavigateToCommand => new Command(() =>
        {
            NavigateTo_OnClicked(this, new EventArgs());
        });
        private async void NavigateTo_OnClicked(object sender, EventArgs e)
        {
            if (SelectedPin != null)
                await Essentials.Map.OpenAsync(new Essentials.Location(SelectedPin.Position.Latitude, SelectedPin.Position.Longitude), new MapLaunchOptions { NavigationMode = Essentials.NavigationMode.Driving });
        }

        /// <summary>
        /// Does the same as NavigateToCommand.
        /// </summary>
        public ICommand PmrParkCommand => new Command(() =>
        {
            NavigateTo_OnClicked(this, new EventArgs());
        });

        public ICommand StreetParkingClickedCommand => new Command(() =>
        {
            StreetParkingButtonOpen_OnClicked(this, new EventArgs());
        });
        /// <summary>
        /// Opens the vehicle list for the selected pin only when its info is street parking
        /// information, using that info's Uri.
        /// </summary>
        private async void StreetParkingButtonOpen_OnClicked(object sender, EventArgs e)
        {
            if (SelectedPin != null)
            {
                var info = SelectedPin?.PinInfo as StreetParkingPinInformationModel;
                if (info != null)
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new VehicleListView(info.Uri, false));
            }
        }

        /// <summary>
        /// While the search field has focus, the map padding is removed and the overlays fade out
        /// over 250 ms.
        /// </summary>
        private void Search_Focused(object sender, FocusEventArgs e)
        {
            HomePageMap.Padding = new Thickness(0, 0, 0, 0);

            QuickAccessMenu.FadeTo(0, 250, Easing.Linear);
            ContextualMenu.FadeTo(0, 250, Easing.Linear);
            ContextualButton.FadeTo(0, 250, Easing.Linear);
        }

        /// <summary>
        /// Restores the 150 bottom padding that keeps map content clear of the overlays, and fades
        /// the overlays back in.
        /// </summary>
        private void Search_Unfocused(object sender, FocusEventArgs e)
        {
            HomePageMap.Padding = new Thickness(0, 0, 0, 150);

            QuickAccessMenu.FadeTo(1, 250, Easing.Linear);
            ContextualMenu.FadeTo(1, 250, Easing.Linear);
            ContextualButton.FadeTo(1, 250, Easing.Linear);
        }
    }
}
