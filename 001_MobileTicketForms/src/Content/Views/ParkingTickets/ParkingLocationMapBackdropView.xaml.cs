/*
 * Presents a modal map page where the user finds a parking meter asset, selects its pin and starts
 * buying a parking offer for a vehicle. OnAppearing loads the latest asset configuration (and
 * occupancy sensors for vehicles flagged IsPmr), hooks the map events, then centres on the device
 * position. Each camera stop that moves at least 50 m calls DisplayAssets, which redraws nearby
 * pins and street polylines. Pin taps, search text and suggestion taps all lead to SelectPin or
 * SelectAsset, and SelectPin opens the bottom backdrop panel that GrowUp and Reduce animate. Pay
 * turns the selected pin's URI into an offer lookup and navigates to the matching purchase page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using CommonServiceLocator;
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Content.ViewModels;
using MobileTicket.Forms.ExtensionMethods;
using MobileTicket.Forms.Images;
using MobileTicket.Forms.Localisation;
using MobileTicket.Forms.Services;
using MobileTicket.Forms.Services.Parking.Pmr;
using Braverix.MTicket.Shared.ConfigVersion;
using Braverix.MTicket.Shared.Vehicle;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;
using Position = Xamarin.Forms.GoogleMaps.Position;

namespace MobileTicket.Forms.Content.Views.ParkingTickets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParkingLocationMapBackdropView : ContentPage
    {
        /// <summary>
        /// Map centre used before any device location is known; both constructors open on it with a
        /// 5 km radius. Being public, static and not readonly, any code can change it for pages
        /// built later.
        /// </summary>
        public static Position DefaultPosition = new Position(43.610809, 3.876648);

        /// <summary>
        /// Street geometry from IStreetLineService, loaded once in the constructor; DisplayAssets
        /// filters it by distance to choose which polylines to draw.
        /// </summary>
        private readonly List<Street> Streets = new List<Street>();

        /// <summary>
        /// Static, so the selected pin is shared by every instance of this page and outlives a
        /// closed page until Clear or a map click resets it. SearchLayout reads it, and
        /// DisplayAssets uses its Position to find the matching pin again after rebuilding the pin
        /// list.
        /// </summary>
        private static Pin _lastSelectedPin = null;

        /// <summary>
        /// Vehicle the offers are bought for; its IsPmr flag adds sensor pins and its Id goes into
        /// the offer lookup. Only the second constructor sets it.
        /// </summary>
        private readonly VehicleResult _vehicle;
        
        private string _parkingMeterAddress;

        /// <summary>
        /// Number of the selected asset as text, or null when no tagged pin is selected; SelectPin
        /// is its only writer.
        /// </summary>
        public string SelectedParkingMeterText
        {
            get => _parkingMeterAddress;
            private set
            {
                if (value == _parkingMeterAddress)
                    return;

                _parkingMeterAddress = value;
                OnPropertyChanged(nameof(SelectedParkingMeterText));
            }
        }

        /// <summary>
        /// Camera target of the last redraw. It starts as the default (0, 0) position, so the first
        /// camera stop anywhere far from there triggers DisplayAssets.
        /// </summary>
        private Position _oldTarget;
        /// <summary>
        /// Latest asset configuration; null until the fetch in OnAppearing completes, and
        /// DisplayAssets does nothing while it is null.
        /// </summary>
        private AssetsConfigurationVersion _assets;
        /// <summary>
        /// Sensor spots with a nullable Occupied state; fetched only when the vehicle IsPmr.
        /// </summary>
        private IEnumerable<PmrParkingSensor> _pmrParkings;
        /// <summary>
        /// Resolved only on Android, and OnInitializeAsync uses it only on that platform.
        /// </summary>
        private IGpsService _gpsService;
        /// <summary>
        /// Cleared once the camera zooms past 16 or the page quits, which suppresses the zoom hint
        /// toast that OnAppearing shows after five seconds.
        /// </summary>
        private bool _displayZoomInfo = true;
        private bool _descriptionLayout;
        /// <summary>
        /// Bound visibility flag for the asset description panel; SelectPin turns it on and a map
        /// click turns it off. Like the other setters here, it raises PropertyChanged only on a
        /// real change.
        /// </summary>
        public bool DescriptionLayout
        {
            get => _descriptionLayout;

            private set
            {
                if (_descriptionLayout == value)
                    return;

                _descriptionLayout = value;
                OnPropertyChanged(nameof(DescriptionLayout));
            }
        }

        private bool _searchLayout;
        /// <summary>
        /// Search controls show only while the flag is set and no pin is selected, so a selected
        /// pin hides them even when the flag is true. Change notification follows the backing flag
        /// only, not changes to _lastSelectedPin.
        /// </summary>
        public bool SearchLayout
        {
            get => _searchLayout && _lastSelectedPin == null;

            private set
            {
                if (_searchLayout == value)
                    return;

                _searchLayout = value;
                OnPropertyChanged(nameof(SearchLayout));
            }
        }

        /// <summary>
        /// Builds the page without a vehicle. BindingContext is the page itself, set before
        /// InitializeComponent, so XAML bindings resolve against the properties declared here.
        /// </summary>
        public ParkingLocationMapBackdropView()
        {
            Title = Translations.PARKINGLOCATIONMAPVIEW_TITLE;

            if (Device.RuntimePlatform == Device.Android)
            {
                _gpsService = (IGpsService) ServiceLocator.Current.GetInstance(typeof(IGpsService));
            }

            BindingContext = this;

            InitializeComponent();
            // ParkingMap and the other named elements exist only after InitializeComponent, so the
            // camera, style and UI settings must come after it.
            ParkingMap.MoveToRegion(MapSpan.FromCenterAndRadius(DefaultPosition, Distance.FromKilometers(5)), true);

            // Hides every point of interest, then turns the government, park and sports complex
            // categories back on, so generic places do not crowd the asset pins.
            ParkingMap.MapStyle = MapStyle.FromJson(
                "[{\"featureType\": \"poi\",\"stylers\": [{\"visibility\": \"off\"}]},{\"featureType\": \"poi.government\",\"stylers\": [{\"visibility\": \"on\"}]},{\"featureType\": \"poi.park\",\"stylers\": [{\"visibility\": \"on\"}]},{\"featureType\": \"poi.sports_complex\",\"stylers\": [{\"visibility\": \"on\"}]}]");

            ParkingMap.UiSettings.ZoomControlsEnabled = false;

            var _streetLineService = ServiceLocator.Current.GetInstance<IStreetLineService>();
            Streets = _streetLineService.GetStreets();

            SearchLayout = true;
        }

        /// <summary>
        /// Builds the page for a given vehicle: the same setup as the parameterless constructor,
        /// plus hiding the native my-location button and enabling the location layer when
        /// permission is already held.
        /// </summary>
        public ParkingLocationMapBackdropView(VehicleResult vehicle)
        {
            Title = Translations.PARKINGLOCATIONMAPVIEW_TITLE;

            _vehicle = vehicle;

            if (Device.RuntimePlatform == Device.Android)
            {
                _gpsService = (IGpsService) ServiceLocator.Current.GetInstance(typeof(IGpsService));
            }

            BindingContext = this;

            InitializeComponent();
            ParkingMap.MoveToRegion(MapSpan.FromCenterAndRadius(DefaultPosition, Distance.FromKilometers(5)), true);

            ParkingMap.MapStyle = MapStyle.FromJson(
                "[{\"featureType\": \"poi\",\"stylers\": [{\"visibility\": \"off\"}]},{\"featureType\": \"poi.government\",\"stylers\": [{\"visibility\": \"on\"}]},{\"featureType\": \"poi.park\",\"stylers\": [{\"visibility\": \"on\"}]},{\"featureType\": \"poi.sports_complex\",\"stylers\": [{\"visibility\": \"on\"}]}]");

            ParkingMap.UiSettings.ZoomControlsEnabled = false;
            ParkingMap.UiSettings.MyLocationButtonEnabled = false;

            var _streetLineService = ServiceLocator.Current.GetInstance<IStreetLineService>();
            Streets = _streetLineService.GetStreets();

            SearchLayout = true;

            // The permission check runs off the UI thread and is not awaited; the map property is
            // set back on the main thread, where map controls must be changed.
            Task.Run(async () =>
            {
                if (await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>() ==
                    PermissionStatus.Granted)
                {
                    Device.BeginInvokeOnMainThread(() => ParkingMap.MyLocationEnabled = true);
                }
            });
            
            // Height is read once here and ScreenHeight has no setter, so the value never follows
            // later layout changes; the parameterless constructor leaves it at 0.
            ScreenHeight = Height;
        }
        
        /// <summary>
        /// Runs the load sequence each time the page appears: loading overlay, asset fetch,
        /// optional sensor fetch, event hookup, GPS enabling, then centring. OnDisappearing
        /// detaches the same three handlers, so a page shown twice does not handle each event
        /// twice.
        /// </summary>
        protected override async void OnAppearing()
        {
            var loadingService = ServiceLocator.Current.GetInstance<ILoadingPageService>();
            Device.BeginInvokeOnMainThread(loadingService.ShowLoadingPage);

            // ConfigureAwait(true) keeps the continuation on the UI context, which the map and
            // event calls below need.
            _assets = await ServiceLocator.Current.GetInstance<IAssetsService>()
                .GetLatestAssetsVersion(CancellationToken.None).ConfigureAwait(true);

            if (_vehicle.IsPmr)
            {
                _pmrParkings = await ServiceLocator.Current.GetInstance<IPmrParkingService>()
                    .GetPmrParking(CancellationToken.None);
            }

            Device.BeginInvokeOnMainThread(loadingService.HideLoadingPage);

            ParkingMap.SelectedPinChanged += MapSelectedPinChanged;
            ParkingMap.InfoWindowClicked += MapInfoWindowClicked;
            ParkingMap.CameraIdled += MapCameraIdled;

            await OnInitializeAsync();

            await FindMeAndCenterMap();

            SearchLayout = true;

            // Waits five seconds on a pool thread so the UI stays responsive, then shows the zoom
            // hint only if the user has neither zoomed past 16 nor quit. Because this is awaited,
            // base.OnAppearing runs only after the delay.
            await Task.Run(() =>
            {
                Thread.Sleep(TimeSpan.FromSeconds(5));

                if (_displayZoomInfo)
                {
                    Device.BeginInvokeOnMainThread(() =>
                        ServiceLocator.Current.GetInstance<IToastMessageService>()
                            .LongAlert(Translations.PARKINGLOCATIONMAPVIEWMODEL_ZOOMINFORMATION));
                }
            });
            
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            ParkingMap.SelectedPinChanged -= MapSelectedPinChanged;
            ParkingMap.InfoWindowClicked -= MapInfoWindowClicked;
            ParkingMap.CameraIdled -= MapCameraIdled;

            base.OnDisappearing();
        }
        
        /// <summary>
        /// Finds the device position and recentres the map on it, retrying location requests with
        /// longer timeouts until a fix is within 50 m. Without permission it asks for it; if the
        /// status is neither granted nor unknown, it offers to open the app settings.
        /// </summary>
        public async Task FindMeAndCenterMap()
        {
            try
            {
                var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
                if (status != PermissionStatus.Granted)
                {
                    // When the prompt returns Granted, the continuation sets status and calls this
                    // method again to do the centring.
                    await Permissions.RequestAsync<Permissions.LocationWhenInUse>().ContinueWith(async results =>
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
                    // Best accuracy seen so far, in metres. Only a fix better than this is
                    // applied, so the map moves only to more precise positions.
                    double accuracy = 2000;

                    // Each attempt doubles the timeout: 1, 2, 4, 8 and 16 s, after which 32 s ends
                    // the loop. At most five requests totalling 31 s are made when no fix reaches
                    // 50 m.
                    TimeSpan geolocationTimeOut = TimeSpan.FromSeconds(1);
                    while (accuracy > 50 && geolocationTimeOut.TotalSeconds < 30)
                    {
                        var result =
                            await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Best,
                                geolocationTimeOut));
                        var location = result;

                        geolocationTimeOut = TimeSpan.FromSeconds(geolocationTimeOut.Seconds * 2);

                        // A null result, or one no better than the current best, is skipped, and
                        // the loop goes on with the longer timeout.
                        if (location == null || location.Accuracy >= accuracy)
                            continue;

                        // A fix with no Accuracy value is not skipped above and sets the best to
                        // 0, which ends the loop after this move.
                        accuracy = location.Accuracy ?? default;

                        // Camera moves go through the main thread and zoom to a 100 m radius
                        // around the fix.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ParkingMap.MoveToRegion(
                                MapSpan.FromCenterAndRadius(new Position(location.Latitude, location.Longitude),
                                    Distance.FromMeters(100)), true);

                            ParkingMap.MyLocationEnabled = true;
                        });
                    }
                }
                else if (status != PermissionStatus.Unknown)
                {
                    // Reached when permission is not granted and the status is anything but
                    // Unknown; answering yes opens the app's system settings page.
                    if (await DisplayAlert(Translations.GENERAL_MODAL_GPS_OFF, Translations.GENERAL_MODAL_GPS,
                        Translations.GENERAL_MODAL_YES, Translations.GENERAL_MODAL_NO))
                    {
                        ISystemActionsService systemActionsService =
                            ServiceLocator.Current.GetInstance<ISystemActionsService>();
                        systemActionsService.OpenAppSettings();
                    }
                }
            }
            catch (FeatureNotEnabledException)
            {
                // Handle not enabled on device exception
            }
            catch (FeatureNotSupportedException)
            {
                // Handle not supported on device exception
            }
            catch (Exception ex)
            {
                // Unable to get location
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Handles camera stops. Zoom above 16 disables the delayed zoom hint. A redraw happens
        /// only when the new target is at least 0.05 km (50 m) from the last redraw target; for
        /// example, a 30 m pan keeps the current pins.
        /// </summary>
        private void MapCameraIdled(object sender, CameraIdledEventArgs e)
        {
            if (e.Position.Zoom > 16)
            {
                _displayZoomInfo = false;
            }

            var oldLocation = new Xamarin.Essentials.Location(_oldTarget.Latitude, _oldTarget.Longitude);
            if (new Xamarin.Essentials.Location(e.Position.Target.Latitude, e.Position.Target.Longitude)
                    .CalculateDistance(oldLocation, DistanceUnits.Kilometers) >= 0.05)
            {
                // _oldTarget is updated before the deferred call, and the lambda reads the field,
                // so the redraw uses the latest stored target.
                _oldTarget = e.Position.Target;

                Device.BeginInvokeOnMainThread(
                    () =>
                    {
                        DisplayAssets(
                            new Xamarin.Essentials.Location(_oldTarget.Latitude, _oldTarget.Longitude),
                            e.Position.Zoom);
                    });
            }
        }

        /// <summary>
        /// Makes the tapped pin the one Pay reads from _lastSelectedPin before payment starts.
        /// </summary>
        private void MapInfoWindowClicked(object sender, InfoWindowClickedEventArgs e)
        {
            if (e.Pin != _lastSelectedPin)
            {
                SelectPin(e.Pin);
            }
            
            Pay();
        }

        /// <summary>
        /// Deselection (null) is ignored here; ParkingMap_OnMapClicked handles clearing.
        /// </summary>
        private void MapSelectedPinChanged(object sender, SelectedPinChangedEventArgs e)
        {
            if (e.SelectedPin != null)
            {
                SelectPin(e.SelectedPin);
            }
        }

        /// <summary>
        /// Redraws asset pins and street lines around mapLocation for the given zoom. Below zoom 16
        /// the map is emptied; from 16 to 17 the radius is 400 m, and above 17 it is 200 m. With no
        /// location, all assets are shown and no streets are drawn.
        /// </summary>
        private void DisplayAssets(Xamarin.Essentials.Location mapLocation = null, double positionZoom = 1)
        {
            if (_assets == null)
                return;

            var assetToDisplay = _assets.Content.AsEnumerable();

            var streetPolylinesToDisplay = new List<Polyline>();
            if (positionZoom < 16)
            {
                ParkingMap.Polylines.Clear();
                ParkingMap.Pins.Clear();

                return;
            }

            if (mapLocation != null)
            {
                int searchRadius = 400; // meters
                if (positionZoom > 17)
                {
                    searchRadius = 200;
                }

                // Asset distances come in kilometres, so the radius is divided by 1000: 400 m
                // becomes 0.4 km.
                assetToDisplay = assetToDisplay.Where(x =>
                    (new Xamarin.Essentials.Location(x.Latitude, x.Longitude)).CalculateDistance(mapLocation,
                        DistanceUnits.Kilometers) < searchRadius / (double) 1000);

                // LineString.Distance works in coordinate degrees, with longitude as x and
                // latitude as y. Multiplying by 111195, roughly the metres per degree of a great
                // circle, gives metres. Example: 0.003 degrees is about 334 m, inside a 400 m
                // radius but outside 200 m.
                streetPolylinesToDisplay = Streets.Where(x =>
                        x.LineString.Distance(new NetTopologySuite.Geometries.Point(mapLocation.Longitude,
                            mapLocation.Latitude)) * 111195 < searchRadius).Select(x => x.Polyline)
                    .ToList();
            }

            ParkingMap.Polylines.Clear();
            foreach (var polyline in streetPolylinesToDisplay)
            {
                ParkingMap.Polylines.Add(polyline);
            }

            // Each asset becomes a pin with an unselected zone icon and a PinInformationModel tag;
            // that tag lets SelectPin and Pay treat it as a parking meter. The query is lazy and
            // runs in the loop below.
            var newPins = assetToDisplay.Select(x => new Pin
            {
                Position = new Position(x.Latitude, x.Longitude),
                Label = string.Format(Translations.PARKINGLOCATIONMAPVIEWMODEL_PINLABEL, x.AreaType, x.Number),
                Type = PinType.Generic,
                Icon = BitmapDescriptorFactory.FromStream(MapAssetsProvider.LoadPinIcon(x.AreaType, false)),
                Tag = new PinInformationModel()
                {
                    PinId = x.Id,
                    Zone = x.AreaType,
                    Number = x.Number,
                    Uri = x.ExternalId
                }
            });

            ParkingMap.Pins.Clear();
            foreach (var pin in newPins)
            {
                ParkingMap.Pins.Add(pin);
            }

            // PMR
            if (_vehicle.IsPmr)
            {
                // Sensor pins take their label and icon from the Occupied state (null, true or
                // false) but get no Tag, so SelectPin ignores them and they cannot be paid for.
                var pmrPins = _pmrParkings.Select(x =>
                {
                    Pin pin = new Pin
                    {
                        Position = new Position(x.Latitude, x.Longitude),
                        Label =
                            x.Occupied == null ? Translations.PARKINGLOCATIONMAPVIEW_PMRPARKING_UNKNOW :
                            x.Occupied.Value ? Translations.PARKINGLOCATIONMAPVIEW_PMRPARKING_OCCUPIED : Translations.PARKINGLOCATIONMAPVIEW_PMRPARKING_FREE,
                        Type = PinType.Place,
                        Icon = BitmapDescriptorFactory.FromStream(MapAssetsProvider.LoadPmrIcon(x.Occupied)),
                    };

                    return pin;
                });

                foreach (var pinPmr in pmrPins)
                {
                    ParkingMap.Pins.Add(pinPmr);
                }
            }

            // Pins were rebuilt as new objects, so the previous selection is found again by
            // position. If no pin matches, SelectPin receives null, restores the old pin object's
            // icon and keeps it as the stored selection.
            if (_lastSelectedPin != null)
            {
                SelectPin(ParkingMap.Pins.FirstOrDefault(x => x.Position == _lastSelectedPin.Position));
            }
        }

        /// <summary>
        /// Marks a pin as the current asset. It swaps the previous pin back to its unselected icon,
        /// gives the new one the selected icon, fills the panel's image and texts, switches from
        /// search to description mode and opens the backdrop. Untagged pins such as sensor spots
        /// are ignored; null only restores the previous icon and refreshes
        /// SelectedParkingMeterText.
        /// </summary>
        private void SelectPin(Pin pin)
        {
            if (pin != null && pin.Tag == null)
            {
                return;
            }

            if (_lastSelectedPin != null)
            {
                _lastSelectedPin.Icon = BitmapDescriptorFactory.FromStream(
                    MapAssetsProvider.LoadPinIcon(((PinInformationModel) _lastSelectedPin.Tag).Zone, false));
            }

            if (pin != null)
            {
                _lastSelectedPin = pin;

                CanOpen = true;

                var pinInfo = (PinInformationModel) pin.Tag;

                pin.Icon = BitmapDescriptorFactory.FromStream(
                    MapAssetsProvider.LoadPinIcon(pinInfo.Zone, true));

                PinIcon.Source =
                    ImageSource.FromStream(() => MapAssetsProvider.LoadPinIcon(pinInfo.Zone, true));
                Number.Text = string.Format(Translations.PARKINGLOCATIONMAPVIEW_ASSET, pinInfo.Number);
                Zone.Text = string.Format(Translations.PARKINGLOCATIONMAPVIEW_PARKZONE, pinInfo.Zone);

                ParkingMap.SelectedPin = pin;

                SearchLayout = false;
                DescriptionLayout = true;

                GrowUp();
            }
            
            // Runs for null input too, so the text follows whatever _lastSelectedPin holds after
            // the update.
            SelectedParkingMeterText = _lastSelectedPin?.Tag is PinInformationModel model ? model.Number.ToString() : null;
        }

        /// <summary>
        /// Looks up offers for the selected asset's URI and the vehicle, then navigates by their
        /// shape. One profile with one offer: ParkingHours products go to SetParkingOfferView,
        /// others to BuyParkingOfferView. One profile with several offers goes to
        /// BuyParkingOfferView, several profiles to ParkingOfferProfilesView, and none shows an
        /// alert.
        /// </summary>
        private async void Pay()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ServiceLocator.Current.GetInstance<ILoadingPageService>().ShowLoadingPage();
            });

            try
            {
                var assetUri = (_lastSelectedPin?.Tag as PinInformationModel)?.Uri;
                // With no URI, the return still passes through finally, so the loading overlay is
                // hidden.
                if (string.IsNullOrWhiteSpace(assetUri))
                    return;

                var parkingTicketService = ServiceLocator.Current.GetInstance<IParkingTicketService>();
                var parkingOffer = await ServiceLocator.Current.GetInstance<IProvideParkingOffer>()
                    .GetParkingOfferList(assetUri, _vehicle.Id, CancellationToken.None);

                var profiles = parkingOffer.ToList();

                if (profiles.Count == 1 && profiles.First().Offers.Count == 1)
                {
                    parkingTicketService.StartBuyingProcess();
                    ProductsConfigurationVersion currentProductConfigurationVersion =
                        await ServiceLocator.Current.GetInstance<IProvideProductConfigurationVersion>()
                            .GetAsync(CancellationToken.None);
                    // Without product configuration the offer's type cannot be resolved, so the
                    // alert is shown and the method returns before Clear.
                    if (currentProductConfigurationVersion == null)
                    {
                            await Device.InvokeOnMainThreadAsync(async () => await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE, Translations.GLOBAL_ERRORMODAL_UNABLECONNECT, Translations.GLOBAL_ERRORMODAL_RETURN));
                        return;
                    }

                    var productType =
                        currentProductConfigurationVersion.GetProductType(profiles.First().Offers.First().Id);
                    // This page is popped from the modal stack without animation before the
                    // purchase page is pushed onto the main navigation.
                    await Application.Current.MainPage.Navigation.PopModalAsync(false);
                    if (productType == ProductOrderType.ParkingHours)
                    {
                        await Application.Current.MainPage.Navigation.PushAsync(new SetParkingOfferView(
                            new VehicleModel(_vehicle),
                            profiles.First().Offers.First()));
                    }
                    else
                    {
                        await Application.Current.MainPage.Navigation.PushAsync(new BuyParkingOfferView(
                            new VehicleModel(_vehicle),
                            profiles.First().Offers));
                    }
                }
                else if (profiles.Count == 1 && profiles.First().Offers.Any())
                {
                    parkingTicketService.StartBuyingProcess();
                    await Application.Current.MainPage.Navigation.PopModalAsync(false);
                    await Application.Current.MainPage.Navigation.PushAsync(new BuyParkingOfferView(
                        new VehicleModel(_vehicle),
                        profiles.First().Offers));
                }
                else if (profiles.Any())
                {
                    parkingTicketService.StartBuyingProcess();
                    await Application.Current.MainPage.Navigation.PopModalAsync(false);
                    await Application.Current.MainPage.Navigation.PushAsync(new ParkingOfferProfilesView(
                        new VehicleModel(_vehicle),
                        profiles));
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE,
                        Translations.PARKINGLOCATIONMAPVIEW_NOPROFILE, Translations.GLOBAL_ERRORMODAL_RETURN);
                }

                // Reached after navigation or the no-profile alert; resets the selection and
                // empties the pins.
                Clear();
            }
            catch (NetworkInformationException)
            {
                // A NetworkInformationException is shown as a connection error; any other
                // exception gets the asset error message and is reported to App Center.
                await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE,
                    Translations.GLOBAL_ERRORMODAL_UNABLECONNECT, Translations.GLOBAL_ERRORMODAL_RETURN);
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE,
                    Translations.PARKINGLOCATIONMAPVIEW_ASSETERROR, Translations.GLOBAL_ERRORMODAL_RETURN);
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            finally
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ServiceLocator.Current.GetInstance<ILoadingPageService>().HideLoadingPage();
                });
            }
        }

        /// <summary>
        /// Acts only on Android with location permission: it asks the GPS service for its status
        /// and calls TurnOnAsync when that call returns true.
        /// </summary>
        private async Task OnInitializeAsync()
        {
            if (await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>() ==
                PermissionStatus.Granted)
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    if (await _gpsService.GetGpsStatusAsync())
                    {
                        await _gpsService.TurnOnAsync();
                    }
                }
            }
        }

        /// <summary>
        /// Without internet, the alert is shown and navigation returns to the root page instead of
        /// locating.
        /// </summary>
        private async void LocalizeMeButton_Clicked(object sender, EventArgs e)
        {
            if (!ServiceLocator.Current.GetInstance<INetworkService>().HasInternet())
            {
                await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE,
                    Translations.GLOBAL_ERRORMODAL_NETWORKDISCONNECTED, Translations.GLOBAL_ERRORMODAL_RETURN);
                await Application.Current.MainPage.Navigation.PopToRootAsync();
                return;
            }
            
            await OnInitializeAsync();

            await FindMeAndCenterMap();
        }

        private void PayButton_Clicked(object sender, EventArgs e)
        {
            Pay();
        }

        /// <summary>
        /// Returning true consumes the hardware back press. A press with the backdrop open
        /// collapses it; a press with it closed quits the modal page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (IsOpen)
            {
                Reduce();
            }
            else
            {
                Quit();
            }

            return true;
        }

        private void ReturnButton_Clicked(object sender, EventArgs e)
        {
            Quit();
        }

        /// <summary>
        /// Closes the page: resets selection and pins, stops the pending zoom hint, then pops the
        /// modal.
        /// </summary>
        public async void Quit()
        {
            Clear();
            _displayZoomInfo = false;

            await Application.Current.MainPage.Navigation.PopModalAsync();
        }

        /// <summary>
        /// Resets the shared selected pin, the map selection, CanOpen and the pin list;
        /// DescriptionLayout and SearchLayout keep their values.
        /// </summary>
        private void Clear()
        {
            _lastSelectedPin = null;
            ParkingMap.SelectedPin = null;
            CanOpen = false;

            ParkingMap.SelectedPin = null;
            ParkingMap.Pins.Clear();
        }

        /// <summary>
        /// Selects an asset automatically once the typed text is a complete number and the only
        /// prefix match. Example: with assets 12 and 123, typing 12 matches both and does nothing;
        /// typing 123 matches one exactly and selects it.
        /// </summary>
        private void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!(sender is SearchBar searchBar))
                return;
            
            if (_assets?.Content != null && _assets.Content.Any())
            {
                var filtered = _assets.Content.Where(x => x.Number.ToString().StartsWith(e.NewTextValue)).ToList();

                if (filtered.Count() == 1)
                {
                    if (filtered.First().Number.ToString() == e.NewTextValue)
                    {
                        SelectAsset(e.NewTextValue);
                        Search.Unfocus();
                    }
                }
            }

        }

        private void Search_OnUnfocused(object sender, FocusEventArgs e)
        {
        }

        /// <summary>
        /// The text handler is detached while Text is set from the tapped suggestion, so selection
        /// happens once here and not again through SearchBar_OnTextChanged.
        /// </summary>
        private void Suggestion_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var searchBar = (Search as SearchBar);
            searchBar.TextChanged -= SearchBar_OnTextChanged;
            
            if (searchBar.Text != e.Item.ToString())
            {
                searchBar.Text = e.Item.ToString();
            }
            
            SelectAsset(searchBar.Text);

            searchBar.TextChanged += SearchBar_OnTextChanged;
        }

        /// <summary>
        /// Centres the map at a 100 m radius on the asset whose number equals the text. Nothing
        /// happens when no asset matches or the selected pin already has that number. The new pin
        /// becomes SelectedPin after the pin list is cleared, without being added to it.
        /// </summary>
        private void SelectAsset(string number)
        {
            var asset = _assets?.Content.FirstOrDefault(x => x.Number.ToString() == number);

            if (asset != null)
            {
                var position = new Position(asset.Latitude, asset.Longitude);

                if (((PinInformationModel) ParkingMap.SelectedPin?.Tag)?.Number == asset.Number)
                    return;

                var pin = new Pin
                {
                    Position = position,
                    Label = string.Format(Translations.PARKINGLOCATIONMAPVIEWMODEL_PINLABEL, asset.AreaType,
                        asset.Number),
                    Type = PinType.Generic,
                    Icon = BitmapDescriptorFactory.FromStream(MapAssetsProvider.LoadPinIcon(asset.AreaType, false)),
                    Tag = new PinInformationModel()
                    {
                        PinId = asset.Id,
                        Zone = asset.AreaType,
                        Number = asset.Number,
                        Uri = asset.ExternalId
                    }
                };

                ParkingMap.Pins.Clear();
                ParkingMap.SelectedPin = pin;

                ParkingMap.MoveToRegion(MapSpan.FromCenterAndRadius(position, Distance.FromMeters(100)), true);
            }
        }

        /// <summary>
        /// Reveals the search bar and gives it focus so the user can type an asset number.
        /// </summary>
        private void Button_OnClicked(object sender, EventArgs e)
        {
            Search.IsVisible = true;
            Search.Focus();
        }

        private void Search_OnSearchButtonPressed(object sender, EventArgs e)
        {
            Search.Unfocus();
            SelectAsset(Search.Text);
        }

        /// <summary>
        /// A tap on the map outside pins deselects, switches back to search mode and collapses the
        /// backdrop if it is open.
        /// </summary>
        private void ParkingMap_OnMapClicked(object sender, MapClickedEventArgs e)
        {
            _lastSelectedPin = null;
            ParkingMap.SelectedPin = null;
            CanOpen = false;

            DescriptionLayout = false;
            SearchLayout = true;

            if (IsOpen)
            {
                Reduce();
            }
        }

        private void QuitButton_OnClicked(object sender, EventArgs e)
        {
            Quit();
        }

        #region Backdrop menu

        private bool _isOpen;

        private bool _canOpen;

        /// <summary>
        /// True while the backdrop is expanded; GrowUp sets it, Reduce clears it, and the back
        /// press and tap handlers use it to choose the direction.
        /// </summary>
        public bool IsOpen
        {
            get => _isOpen;
            private set
            {
                if (_isOpen == value)
                    return;

                _isOpen = value;
                OnPropertyChanged(nameof(IsOpen));
            }
        }

        /// <summary>
        /// Set when a tagged pin is selected and cleared by Clear and map clicks; exposed for
        /// bindings.
        /// </summary>
        public bool CanOpen
        {
            get => _canOpen;
            private set
            {
                if (_canOpen == value)
                    return;

                _canOpen = value;
                OnPropertyChanged(nameof(CanOpen));
            }
        }

        public double ScreenHeight { get; }

        /// <summary>
        /// Toggles the backdrop between expanded and collapsed.
        /// </summary>
        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            if (IsOpen)
            {
                Reduce();
            }
            else
            {
                GrowUp();
            }
        }

        /// <summary>
        /// Row heights are star values summing to 100, so they act as percentages: the front row
        /// expands to 25% of the grid.
        /// </summary>
        private const double frontMaxHeightPercent = 25;
        /// <summary>
        /// Collapsed height in percent, computed once from the main page height when the page is
        /// built: a main page 800 units tall gives 8000 / 800 = 10%.
        /// </summary>
        private double frontMinHeightPercent = 8000d / ((VisualElement) Application.Current.MainPage).Height;

        /// <summary>
        /// Animates row 1 from startValue (or the collapsed percent) up to 25% over 300 ms with a 5
        /// ms step, shrinking row 0 by the same amount, and tilts the arrows to the open pose.
        /// Nothing happens when row 1 is already at or above 25%.
        /// </summary>
        private void GrowUp(double? startValue = null)
        {
            if (FrameGrid.RowDefinitions[1].Height.Value < frontMaxHeightPercent)
            {
                FrameGrid.Animate("GrowUp", new Animation(h =>
                {
                    FrameGrid.RowDefinitions[0].Height = new GridLength(100 - h, GridUnitType.Star);
                    FrameGrid.RowDefinitions[1].Height = new GridLength(h, GridUnitType.Star);
                }, startValue ?? frontMinHeightPercent, frontMaxHeightPercent, Easing.CubicOut), 5, 300);

                LeftPartArrow.Rotation = 20;
                RightPartArrow.Rotation = -20;
                IsOpen = true;
            }
        }

        /// <summary>
        /// Mirror of GrowUp: animates row 1 from startValue (or 25%) down to the collapsed percent,
        /// flips the arrows and clears IsOpen. Nothing happens when row 1 is already at or below
        /// the collapsed value, and IsOpen then keeps its value.
        /// </summary>
        private void Reduce(double? startValue = null)
        {
            if (FrameGrid.RowDefinitions[1].Height.Value > frontMinHeightPercent)
            {
                FrameGrid.Animate("Reduce", new Animation(h =>
                {
                    FrameGrid.RowDefinitions[0].Height = new GridLength(100 - h, GridUnitType.Star);
                    FrameGrid.RowDefinitions[1].Height = new GridLength(h, GridUnitType.Star);
                }, startValue ?? frontMaxHeightPercent, frontMinHeightPercent, Easing.CubicOut), 5, 300);

                LeftPartArrow.Rotation = -20;
                RightPartArrow.Rotation = 20;
                IsOpen = false;
            }
        }

        #endregion
    }
}
