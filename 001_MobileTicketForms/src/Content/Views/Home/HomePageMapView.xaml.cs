/*
 * Drives the home map page by setting up a Google map and switching which kind of pins it shows.
 * The constructor fixes the camera, style and gestures, hooks camera, pin-selection and
 * connectivity events, draws transport polylines and binds a view model resolved from the service
 * locator. OnAppearing and OnDisappearing pair the view model's OnActivate and OnDeactivate.
 * Filter buttons toggle the shared displayedType field between a pin type and None; it decides
 * which button is unscaled and which stations load. Selecting a pin first resets every per-type
 * control, then shows the controls for that pin's type.
 */
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Content.ViewModels.HomePageMap;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;
using Plugin.LocalNotification;
using MobileTicket.Forms.Services;
using Xamarin.Essentials;
using CommonServiceLocator;
using MobileTicket.Forms.Services.Transport;
using MobileTicket.Forms.ExtensionMethods;

namespace MobileTicket.Forms.Content.Views.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePageMapView : ContentPage
    {
        #region PrivateProperties

        /// <summary>
        /// Resolved in the constructor and used as BindingContext; it supplies MapPins, station
        /// loading and the activation calls tied to appearing and disappearing.
        /// </summary>
        private HomePageMapViewModel _vm;
        /// <summary>
        /// Stays true until the first OnAppearing has applied the None filter; the reset is posted
        /// to the main thread, so it flips after UI work already queued there.
        /// </summary>
        private bool isFirstAppearing = true;
        private Position _oldTarget;
        private double _oldZoom;
        /// <summary>
        /// Filter currently on the map; it starts at the enum's default value, each filter click
        /// toggles it, and UnscaleButtons reads it to pick the button to restore.
        /// </summary>
        private HomePagePinType displayedType;
        private DateTime LastTicketSync = DateTime.MinValue;
        private double y = 0.0;
        private bool isSwipeUp = false;
        private LockState selectedStateStep;
        private bool isFlyoutOpen;

        /// <summary>
        /// Steps for each pin type, in Position order. Transport and BikeRental get three steps and
        /// the other three types get two. The second step's value is 220 on iOS and 260 on other
        /// platforms. Only the third step is flagged IsProportional, with a value of 0.7.
        /// </summary>
        private readonly Dictionary<HomePagePinType, IEnumerable<LockState>> LockStates =
        new Dictionary<HomePagePinType, IEnumerable<LockState>>
        {
            {
                HomePagePinType.Transport,
                new List<LockState>
                {
                   new LockState { Position = 0, Value = 0, IsProportional = false },
                   new LockState { Position = 1, Value = Device.RuntimePlatform == Device.iOS ? 220 : 260, IsProportional = false },
                   new LockState { Position = 2, Value = 0.7, IsProportional = true },
                }
            },
            {
                HomePagePinType.BikeRental,
                new List<LockState>
                {
                   new LockState { Position = 0, Value = 0, IsProportional = false },
                   new LockState { Position = 1, Value = Device.RuntimePlatform == Device.iOS ? 220 : 260, IsProportional = false },
                   new LockState { Position = 2, Value = 0.7, IsProportional = true },
                }
            },
            {
                HomePagePinType.ParkingPMR,
                new List<LockState>
                {
                   new LockState { Position = 0, Value = 0, IsProportional = false },
                   new LockState { Position = 1, Value = Device.RuntimePlatform == Device.iOS ? 220 : 260, IsProportional = false },
                }
            },
            {
                HomePagePinType.StreetParking,
                new List<LockState>
                {
                   new LockState { Position = 0, Value = 0, IsProportional = false },
                   new LockState { Position = 1, Value = Device.RuntimePlatform == Device.iOS ? 220 : 260, IsProportional = false },
                }
            },
            {
                HomePagePinType.BeachBikeRental,
                new List<LockState>
                {
                   new LockState { Position = 0, Value = 0, IsProportional = false },
                   new LockState { Position = 1, Value = Device.RuntimePlatform == Device.iOS ? 220 : 260, IsProportional = false },
                }
            }
        };

        private bool _isRunningTicketSynthesis = false;

        #endregion

        #region Constructor
        public HomePageMapView()
        {
            // The navigation bar is turned off before the XAML loads, so the page is built without
            // it.
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();

            // Opening camera: an animated 5 km radius around DefaultPosition, the same span
            // DisplayAdvertising returns to.
            HomePageMap.MoveToRegion(MapSpan.FromCenterAndRadius(DefaultPosition, Distance.FromKilometers(5)), true);
            // The style hides points of interest in general but keeps government, park,
            // sports-complex and airport ones, and hides the base map's transit lines and
            // stations.
            HomePageMap.MapStyle = MapStyle.FromJson("[{\"featureType\":\"poi\",\"stylers\":[{\"visibility\":\"off\"}]},{\"featureType\":\"poi.government\",\"stylers\":[{\"visibility\":\"on\"}]},{\"featureType\":\"poi.park\",\"stylers\":[{\"visibility\":\"on\"}]},{\"featureType\":\"poi.sports_complex\",\"stylers\":[{\"visibility\":\"on\"}]},{\"featureType\":\"transit.line\",\"stylers\":[{\"visibility\":\"off\"}]},{\"featureType\":\"transit.station\",\"stylers\":[{\"visibility\":\"off\"}]},{\"featureType\":\"transit.station.airport\",\"stylers\":[{\"visibility\":\"on\"}]}]");
            HomePageMap.UiSettings.ZoomControlsEnabled = false;
            HomePageMap.UiSettings.MyLocationButtonEnabled = false;
            HomePageMap.UiSettings.RotateGesturesEnabled = false;
            // These three handlers are attached here and detached again in the finalizer.
            HomePageMap.CameraIdled += MapCameraIdled;
            HomePageMap.SelectedPinChanged += HomePageMap_SelectedPinChanged;

            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

            // Polylines are added once at construction; later filter clicks can clear them.
            DisplayTramwayLines();

            #region ViewModel
            // Navigation is handed to the view model before binding, so it is set by the time
            // bindings read it.
            _vm = ServiceLocator.Current.GetInstance<HomePageMapViewModel>();
            _vm.Navigation = Navigation;
            BindingContext = _vm;
            #endregion
        }

        ~HomePageMapView()
        {
            HomePageMap.CameraIdled -= MapCameraIdled;
            HomePageMap.SelectedPinChanged -= HomePageMap_SelectedPinChanged;
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
        }
        #endregion

        #region Events
        /// <summary>
        /// Steps run in order: network label, first-time filter, transport button, product
        /// configuration refresh, experimental-feature check, view model activation.
        /// base.OnAppearing is called only after all of these awaits finish.
        /// </summary>
        protected override async void OnAppearing()
        {
            // Reads the current access level when the page appears, since the connectivity event
            // fires only on later changes.
            Device.BeginInvokeOnMainThread(() => DisplayNetworkStatus(Connectivity.NetworkAccess));

            if (isFirstAppearing)
            {
                // The first appearance starts with no filter selected.
                await SelectFilterAsync(HomePagePinType.None);

                Device.BeginInvokeOnMainThread(() => { isFirstAppearing = false; });
            }

            if (displayedType == HomePagePinType.Transport)
            {
                await DisplayTravelStationsContextualButtonAsync();
            }

            await ServiceLocator.Current.GetInstance<IProvideProductConfigurationVersion>().RefreshAsync(false, CancellationToken.None, true);

            // The bike park filter is only ever made visible here, never hidden again.
            if (await ExperimentalFeatureExtensions.IsUserAllowed())
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    BikeParkFilter.IsVisible = true;
                });
            }

            _vm.OnActivate();

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            _vm.OnDeactivate();
            base.OnDisappearing();
        }

        /// <summary>
        /// Updates the label on every change, and on a switch to full Internet runs the update
        /// check through HttpPolicy; ConfigureAwait(false) is harmless because nothing follows it.
        /// </summary>
        async void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            DisplayNetworkStatus(e.NetworkAccess);

            if (e.NetworkAccess == NetworkAccess.Internet)
            {
                await HttpPolicy.ExecuteAsync(
                    ServiceLocator.Current.GetInstance<IProvideAppVersionUpdateStatus>().CheckForUpdates,
                    CancellationToken.None, true).ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Only full Internet access hides the label; Unknown, ConstrainedInternet, Local and None
        /// all show it.
        /// </summary>
        void DisplayNetworkStatus(NetworkAccess networkAccess)
        {
            switch (networkAccess)
            {
                case NetworkAccess.Unknown:
                case NetworkAccess.ConstrainedInternet:
                case NetworkAccess.Local:
                case NetworkAccess.None:
                    NetworkDisconnectedLabel.IsVisible = true;
                    break;
                case NetworkAccess.Internet:
                    NetworkDisconnectedLabel.IsVisible = false;
                    break;
            }
        }
        #endregion

        #region Methods
        void DisplayTramwayLines()
        {
            var transportLines = ServiceLocator.Current.GetInstance<ITransportLinesProvider>();
            foreach (var polyline in transportLines.GetPolylines())
            {
                HomePageMap.Polylines.Add(polyline);
            }
        }

        /// <summary>
        /// Hides the contextual button together with every per-type open button and group.
        /// </summary>
        void HideContextualButton()
        {
            ContextualButton.IsVisible = false;
            TransportTicketButtonOpen.IsVisible = false;
            TransportTicketQuickAccessButtonOpen.IsVisible = false;
            TransportTicketMyTicketsButtonOpen.IsVisible = false;
            BikeTicketButtonOpen.IsVisible = false;
            NavigatePmrButtonOpenGroup.IsVisible = false;
            StreetParkingButtonOpenGroup.IsVisible = false;
        }

        /// <summary>
        /// Re-centers on the 5 km default span and shows PassInfo.
        /// </summary>
        void DisplayAdvertising()
        {
            HomePageMap.MoveToRegion(MapSpan.FromCenterAndRadius(DefaultPosition, Distance.FromKilometers(5)), true);
            PassInfo.IsVisible = true;
        }

        /// <summary>
        /// Acts only while PassInfo is visible. It hides it and then, unless told not to, centers
        /// on the user. The location permission status is only checked, not requested, so centering
        /// happens just if it is already granted.
        /// </summary>
        async Task HideAdvertisingAsync(bool centerOnUserPosition = true)
        {
            if (PassInfo.IsVisible)
            {
                PassInfo.IsVisible = false;

                if (!centerOnUserPosition)
                {
                    return;
                }

                var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

                if (status == PermissionStatus.Granted)
                {
                    await FindMeAndCenterMap();
                }
            }
        }

        async Task DisplayBeachBikeRentalContextualButtonAsync()
        {
            displayedType = HomePagePinType.BeachBikeRental;
            // Passing false hides PassInfo but leaves the camera where it is.
            await HideAdvertisingAsync(centerOnUserPosition: false);
        }

        /// <summary>
        /// Resets selection, closes the contextual menu, brings back the default span with
        /// PassInfo, and collapses the quick-access menu.
        /// </summary>
        void ClearAllFilter()
        {
            HomePageMap.SelectedPin = null;
            ContextualMenu.IsVisible = false;
            DisplayAdvertising();
            QuickAccessMenuDown();
        }

        /// <summary>
        /// Expanded state: row 5 becomes 50 units high and the menu a 225 by 43 square-cornered
        /// bar. The main content takes 17.7 percent of the display height, for example 2000 gives
        /// 354.
        /// </summary>
        void QuickAccessMenuUp()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Index 5 requires FrameGrid to define at least six rows.
                FrameGrid.RowDefinitions[5].Height = new GridLength(50, GridUnitType.Absolute);
                QuickAccessMenu.HasShadow = false;
                MainContent.HeightRequest = DeviceDisplay.MainDisplayInfo.Height * 0.177;
                QuickAccessMenu.WidthRequest = 225;
                QuickAccessMenu.HeightRequest = 43;
                QuickAccessMenu.CornerRadius = 0;
                QuickAccessMenu.BackgroundColor = Color.FromRgba(15, 47, 79, 255);
            });
        }

        /// <summary>
        /// Collapsed state: row 5 drops to zero height and the menu becomes a 55 by 55 button with
        /// corner radius 30. Its color is the same as the expanded one, passed as 0 to 1 channels
        /// at 0.8 alpha.
        /// </summary>
        void QuickAccessMenuDown()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                FrameGrid.RowDefinitions[5].Height = 0;
                QuickAccessMenu.HasShadow = false;
                QuickAccessMenu.WidthRequest = 55;
                MainContent.HeightRequest = 50;
                QuickAccessMenu.HeightRequest = 55;
                QuickAccessMenu.CornerRadius = 30;
                QuickAccessMenu.BackgroundColor = Color.FromRgba(15 / 255.0, 47 / 255.0, 79 / 255.0, 0.8);
            });
        }
        #endregion

        #region EventSurcharger
        /// <summary>
        /// Every change first resets all per-type controls, so moving from a bike pin to a
        /// transport pin never leaves the bike panel showing.
        /// </summary>
        void HomePageMap_SelectedPinChanged(object sender, SelectedPinChangedEventArgs e)
        {
            ClearSelectedPin();

            if (e.SelectedPin is null)
            {
                HideContextualMenu();
                return;
            }

            // Pins are matched to the view model's places by Position equality, so when two places
            // share a position the first one in MapPins wins.
            SelectedPin = _vm.MapPins.FirstOrDefault(x => x.Position == e.SelectedPin.Position);

            switch (SelectedPin.PinInfo.Type)
            {
                case HomePagePinType.Transport:
                    // Transport pins carry platform information; its PlatformsId values are copied
                    // into an array for the timetable.
                    TransportTimetable.SelectedPlatforms = ((TransportPlatformPinInformationModel)SelectedPin.PinInfo).PlatformsId.ToArray();
                    ContextualMenu.IsVisible = true;
                    TransportTimetable.IsVisible = true;
                    DisplayContextualMenu();
                    break;
                case HomePagePinType.BikeRental:
                    BikeRental.SelectedStation = SelectedPin;
                    ContextualMenu.IsVisible = true;
                    BikeRental.IsVisible = true;
                    DisplayContextualMenu();
                    break;
                // Parking PMR only swaps the parking button for the navigate button and opens no
                // contextual menu.
                case HomePagePinType.ParkingPMR:
                    ParkingPmrButtonOpen.IsVisible = false;
                    NavigatePmrButtonOpen.IsVisible = true;
                    break;
                case HomePagePinType.StreetParking:
                    StreetParkingButtonOpen.IsEnabled = true;
                    break;
                // Beach bike rental opens a help view through the alert service and sets no
                // per-pin control.
                case HomePagePinType.BeachBikeRental:
                    var displayCustomViewService = ServiceLocator.Current.GetInstance<IDisplayCustomAlertService>();
                    displayCustomViewService.ShowCustomerAlert(new Views.BikeRental.BeachBikeRentalHelpView());
                    break;
            }
        }

        /// <summary>
        /// Undoes everything each case of the selection switch can set, restoring parking and
        /// street-parking buttons to their unselected state.
        /// </summary>
        void ClearSelectedPin()
        {
            SelectedPin = null;
            TransportTimetable.SelectedPlatforms = null;
            TransportTimetable.IsVisible = false;
            BikeRental.SelectedStation = null;
            BikeRental.IsVisible = false;

            NavigatePmrButtonOpen.IsVisible = false;
            ParkingPmrButtonOpen.IsVisible = true;

            StreetParkingButtonOpen.IsEnabled = false;
        }

        /// <summary>
        /// Place from the view model matched to the tapped pin, or null after a reset.
        /// </summary>
        Place SelectedPin;

        #endregion

        #region OnClick
        /// <summary>
        /// Restores the active filter's button to scale 1 over 50 ms; None, BeachBikeRental and any
        /// other value leave every button as it is.
        /// </summary>
        async Task UnscaleButtons()
        {
            switch (displayedType)
            {
                case HomePagePinType.Transport:
                    _ = await TravelFilter.ScaleTo(1, 50);
                    break;
                case HomePagePinType.BikeRental:
                    _ = await BikeRentalFilter.ScaleTo(1, 50);
                    break;
                case HomePagePinType.ParkingPMR:
                    _ = await ParkingPmrFilter.ScaleTo(1, 50);
                    break;
                case HomePagePinType.StreetParking:
                    _ = await StreetParkingFilter.ScaleTo(1, 50);
                    break;
                case HomePagePinType.None:
                default:
                    break;
            }
        }

        /// <summary>
        /// For example, from BikeRental it clears the polylines, unscales BikeRentalFilter and
        /// switches to Transport. It then shrinks the tapped button to 0.9 over 100 ms, applies the
        /// filter and loads stations. A second tap switches back to None and loads nothing.
        /// </summary>
        async void TravelFilter_Clicked(object sender, EventArgs e)
        {
            // Polylines are cleared whenever the current filter is street parking, PMR parking or
            // bike rental, before the toggle is decided.
            if (displayedType == HomePagePinType.StreetParking ||
                displayedType == HomePagePinType.ParkingPMR ||
                displayedType == HomePagePinType.BikeRental)
            {
                HomePageMap.Polylines.Clear();
            }

            await UnscaleButtons();

            // The cast yields null for a sender that is not an ImageButton; the result is used
            // only for the shrink animation.
            var img = sender as ImageButton;

            if (displayedType == HomePagePinType.Transport)
            {
                displayedType = HomePagePinType.None;
            }
            else
            {
                displayedType = HomePagePinType.Transport;
                _ = await img.ScaleTo(0.9, 100);
            }

            await SelectFilterAsync(displayedType);
            HideAssets();

            if (displayedType != HomePagePinType.None)
            {
                // The quick-access contract is set before transport stations load.
                _vm.SetQuickAccessContract();
                await _vm.LoadTransportStations();
                // Assets are placed around the camera's current target at the current zoom.
                DisplayAssets(new Location(HomePageMap.CameraPosition.Target.Latitude, HomePageMap.CameraPosition.Target.Longitude), HomePageMap.CameraPosition.Zoom);
            }
        }
        /// <summary>
        /// Mirrors TravelFilter_Clicked for bike rental, so tapping it while bike rental is shown
        /// also clears the polylines and returns to None.
        /// </summary>
        async void BikeRentalFilter_Clicked(object sender, EventArgs e)
        {

            if (displayedType == HomePagePinType.StreetParking ||
                displayedType == HomePagePinType.ParkingPMR ||
                displayedType == HomePagePinType.BikeRental)
            {
                HomePageMap.Polylines.Clear();
            }

            await UnscaleButtons();

            var img = sender as ImageButton;

            if (displayedType == HomePagePinType.BikeRental)
            {
                displayedType = HomePagePinType.None;
            }
            else
            {
                displayedType = HomePagePinType.BikeRental;
                _ = await img.ScaleTo(0.9, 100);
            }

            await SelectFilterAsync(displayedType);
            HideAssets();
            if (displayedType != HomePagePinType.None)
            {
                // LoadBikeStations is chained with ContinueWith on the UI context, so DisplayAssets
                // runs after the pending ticket check ends, on the UI thread, and each step runs
                // whether or not the previous task faulted.
                await _vm.LoadBikeStations()
                    .ContinueWith(t => CheckPendingTicket(), TaskScheduler.FromCurrentSynchronizationContext()).Unwrap()
                    .ContinueWith(t => DisplayAssets(new Location(HomePageMap.CameraPosition.Target.Latitude, HomePageMap.CameraPosition.Target.Longitude), HomePageMap.CameraPosition.Zoom), TaskScheduler.FromCurrentSynchronizationContext());
            }
        }
        #endregion
    }
}
