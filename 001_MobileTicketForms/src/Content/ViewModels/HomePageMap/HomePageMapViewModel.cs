/*
 * View model behind the home map screen, which does two jobs. First, it loads four layers of
 * places from their services into lazy sequences: transport stops, bike stations, disabled parking
 * bays and street parking bays. AddPinsInZone then shows, around a given location, only the pins
 * of one chosen layer. Second, it keeps CurrentActivations, the strip of current travel, parking
 * and bike rental tickets, which RefreshActivations rebuilds from provider caches on app messages.
 * OnActivate must run before any Load method, because those methods read the token of the
 * cancellation source it creates; OnDeactivate cancels and disposes that source. Commands route
 * taps to purchase, activation, rental, door access and navigation screens.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using CommonServiceLocator;
using Microsoft.AppCenter.Crashes;
using MobileTicket.Forms.Annotations;
using MobileTicket.Forms.Configuration;
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Content.ViewModels.ParkingTickets;
using MobileTicket.Forms.Content.ViewModels.TravelTickets;
using MobileTicket.Forms.Content.Views;
using MobileTicket.Forms.Content.Views.BleAccess;
using MobileTicket.Forms.Content.Views.ETickets;
using MobileTicket.Forms.Content.Views.ParkingTickets;
using MobileTicket.Forms.Content.Views.TravelTickets;
using MobileTicket.Forms.Content.Views.UserAccount.ResidentRequest;
using MobileTicket.Forms.ExtensionMethods;
using MobileTicket.Forms.Images;
using MobileTicket.Forms.Localisation;
using MobileTicket.Forms.Messages;
using MobileTicket.Forms.Services;
using MobileTicket.Forms.Services.Parking.Pmr;
using MobileTicket.Forms.Services.Transport;
using Braverix.MTicket.Shared;
using Braverix.MTicket.Shared.ConfigVersion;
using Braverix.MTicket.Shared.Transport;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Position = Xamarin.Forms.GoogleMaps.Position;

namespace MobileTicket.Forms.Content.ViewModels.HomePageMap
{
    public class HomePageMapViewModel : INotifyPropertyChanged
    {
        private readonly ITransportStationProvider _transportStationsProvider;
        private readonly IBikeRentalService _bikeRentalService;
        private readonly IPmrParkingService _pmrParkingService;
        /// <summary>
        /// Backing collection of the map pins. This class only adds to it and toggles each pin's
        /// IsVisible; it never removes a pin, so a pin shown once stays in the collection and is
        /// hidden or shown again later.
        /// </summary>
        private ObservableCollection<Place> _pins;
        /// <summary>
        /// Created anew by OnActivate and cancelled and disposed by OnDeactivate. LoadBikeStations,
        /// LoadPmrParkings and LoadStreetParkings pass its token to their service calls, so they
        /// throw on a null source if OnActivate has not run.
        /// </summary>
        private CancellationTokenSource _cts;
        private bool _isGpsActivated;
        private readonly IProvideActivations _activationsProvider;
        private readonly IProvideActivationDate _activationDateProvider;
        private readonly IParkingActivationsProvider _parkingActivationsProvider;
        private readonly INotificationService _notificationService;
        private readonly IProvideAppVersionUpdateStatus _appVersionUpdateStatusProvider;
        private readonly IProvideBikeRentalTicketActivations _bikeRentalTicketActivationsProvider;
        private readonly IProvideContracts _contractsProvider;
        private readonly IProvideProductConfigurationVersion _productConfigurationVersionProvider;
        private readonly IAssetsService _assetsService;
        private readonly IStreetLineService _streetLineService;
        private readonly IDisplayCustomAlertService _displayCustomAlertService;
        private readonly IQuickAccessTransportTicketProvider _quickAccessTransportTicketProvider;
        private readonly ILoadingPageService _loadingPageService;

        private bool _bikeParkOpened;
        private bool _parkNRideOpened;
        private DisplayedContract _quickAccessContract;
        private string _versionNumber;

        /// <summary>
        /// Same instance as _pins, so the pins added by AddPinsInZone and ShowStreetParking show up
        /// through this property without a separate change notification.
        /// </summary>
        public IEnumerable<Place> MapPins => _pins;
        /// <summary>
        /// The layers hold deferred LINQ queries, not lists. Each enumeration runs the Select
        /// again, building fresh Place objects and loading their icon streams. That is why pins are
        /// matched by position rather than by reference.
        /// </summary>
        private IEnumerable<Place> TransportStations { get; set; }
        private IEnumerable<Place> BikeStations { get; set; }
        private IEnumerable<Place> PmrParkings { get; set; }
        private IEnumerable<Place> StreetParkings { get; set; }
        /// <summary>
        /// Filled by LoadStreetParkings together with StreetParkings; it stays null until that load
        /// has run.
        /// </summary>
        public List<Street> StreetParkingLines { get; set; }

        /// <summary>
        /// Bound list of the activations strip. It is only changed inside the main thread post in
        /// RefreshActivations and in the ExpirationOccured callbacks set there.
        /// </summary>
        public ObservableCollection<ProductActivatedModel> CurrentActivations { get; internal set; }
        /// <summary>
        /// Computed on each read and raises no notification by itself, so RefreshActivations raises
        /// it explicitly once the strip has been rebuilt.
        /// </summary>
        public bool HasActivations => this.CurrentActivations.Any();


        public bool IsGpsActivated
        {
            get => this._isGpsActivated;
            set
            {
                // Setting the value already held raises nothing, so repeated assignments cause no
                // extra binding updates.
                if (value == this._isGpsActivated) { return; }

                this._isGpsActivated = value;
                this.OnPropertyChanged();
            }
        }

        public DisplayedContract QuickAccessContract
        {
            get => this._quickAccessContract;
            set
            {
                if (value == this._quickAccessContract) { return; }

                this._quickAccessContract = value;
                this.OnPropertyChanged();
                // QuickAccessContractName is derived from this field, so its binding is told to
                // re-read here as well.
                this.OnPropertyChanged(nameof(QuickAccessContractName));
            }
        }

        /// <summary>
        /// Gives an empty string when no quick access contract is set, so the bound label never
        /// receives null.
        /// </summary>
        public string QuickAccessContractName => this._quickAccessContract?.Name ?? "";

        /// <summary>
        /// A constant, yet RefreshActivations still raises a change for it after each rebuild.
        /// </summary>
        public bool ShowResidentTeaser => true;

        public string VersionNumber
        {
            get => this._versionNumber;
            set
            {
                if (value == this._versionNumber) { return; }

                this._versionNumber = value;
                this.OnPropertyChanged();
            }
        }

        public ICommand GoToTravelTicketCommand { get; private set; }
        public ICommand GoToBikeRentalCommand { get; private set; }
        public Command GoToQuickAccessContractCommand { get; private set; }
        public ICommand GoToBikeParkBleAccessCommand { get; private set; }
        public ICommand GoToPnRBleAccessCommand { get; private set; }
        public ICommand GoToPatrimonyCommand { get; private set; }
        public ICommand GoToPmrParkingCommand { get; private set; }
        public ICommand GoToPmrNavigationCommand { get; private set; }
        public ICommand CenterMapOnCenterOfItineraryBikeRentalCommand { get; private set; }
        public ICommand GoToResidentRequestCommand { get; private set; }

        /// <summary>
        /// Set from outside, but the commands in this class navigate through
        /// Application.Current.MainPage instead.
        /// </summary>
        public INavigation Navigation { get; internal set; }

        public HomePageMapViewModel(ITransportStationProvider transportStationsProvider,
            IBikeRentalService bikeRentalService,
            IPmrParkingService pmrParkingService,
            IProvideActivations activationsProvider,
            IProvideActivationDate activationDateProvider,
            IParkingActivationsProvider parkingActivationsProvider,
            INotificationService notificationService,
            IProvideAppVersionUpdateStatus appVersionUpdateStatusProvider,
            IProvideBikeRentalTicketActivations bikeRentalTicketActivationsProvider,
            IProvideContracts contractsProvider,
            IProvideProductConfigurationVersion productConfigurationVersionProvider,
            IAssetsService assetsService,
            IStreetLineService streetLineService,
            IDisplayCustomAlertService displayCustomAlertService,
            IQuickAccessTransportTicketProvider quickAccessTransportTicketProvider,
            ILoadingPageService loadingPageService,
            IProvideVersionNumber versionNumberProvider)
        {
            this._transportStationsProvider = transportStationsProvider;
            this._bikeRentalService = bikeRentalService;
            this._pmrParkingService = pmrParkingService;
            this._activationsProvider = activationsProvider;
            this._activationDateProvider = activationDateProvider;
            this._parkingActivationsProvider = parkingActivationsProvider;
            this._notificationService = notificationService;
            this._appVersionUpdateStatusProvider = appVersionUpdateStatusProvider;
            this._bikeRentalTicketActivationsProvider = bikeRentalTicketActivationsProvider;
            this._contractsProvider = contractsProvider;
            this._productConfigurationVersionProvider = productConfigurationVersionProvider;
            this._assetsService = assetsService;
            this._streetLineService = streetLineService;
            this._displayCustomAlertService = displayCustomAlertService;
            this._quickAccessTransportTicketProvider = quickAccessTransportTicketProvider;
            this._loadingPageService = loadingPageService;
            // Read once at construction; later changes from the provider do not reach this
            // property.
            this.VersionNumber = versionNumberProvider.Get();

            // Every layer starts empty, so AddPinsInZone can walk all of them before each one has
            // been loaded.
            this._pins = new ObservableCollection<Place>();
            this.TransportStations = Enumerable.Empty<Place>();
            this.BikeStations = Enumerable.Empty<Place>();
            this.PmrParkings = Enumerable.Empty<Place>();
            this.StreetParkings = Enumerable.Empty<Place>();
            this.CurrentActivations = new ObservableCollection<ProductActivatedModel>();

            // Same choice as the departures panel: a rider holding a contract or an active free
            // ride goes to activation, anyone else to purchase.
            GoToTravelTicketCommand = new Command(async () =>
            {
                var contracts = this._contractsProvider.Get();
                // A null contract list leads to purchase even when a free ride is active, because
                // the free ride is only checked when the list is non-null. For example, one
                // contract leads to activation, an empty list with a free ride leads to
                // activation, and an empty list with no free ride leads to purchase.
                if (contracts != null && (contracts.Any() || this._contractsProvider.GetActiveFreeRideProduct().HasValue))
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new ActivateTravelTicketView(), true);
                    return;
                }

                await Application.Current.MainPage.Navigation.PushAsync(new BuyTravelTicketsView(), true);
            });

            GoToBikeRentalCommand = new Command(async () => await GoToBikeRental());

            // The quick access contract is activated the same way as from the activation list,
            // confirmation dialog included.
            GoToQuickAccessContractCommand = new Command(async () =>
            {
                if (this.QuickAccessContract != null)
                {
                    // Resolved from the service locator on each tap, so the activation uses
                    // whatever instance the container hands out, along with that view model's own
                    // checks.
                    await ServiceLocator.Current.GetInstance<ActivateTravelTicketViewModel>().ActivateTicket(this.QuickAccessContract);
                }
            });

            // The open flags keep a second tap from stacking another access popup; the access
            // view reports its closing for both kinds of door with OpenBikeParkClosed.
            GoToBikeParkBleAccessCommand = new Command(() =>
            {
                if (this._bikeParkOpened) { return; }

                this._bikeParkOpened = true;
                this._displayCustomAlertService.ShowCustomerAlert(new BleAccessView(Translations.BIKEPARKACCESSVIEW_TITLE, BleAccessDeviceType.BikePark));
            });
            GoToPnRBleAccessCommand = new Command(() =>
            {
                if (this._parkNRideOpened) { return; }

                this._parkNRideOpened = true;
                this._displayCustomAlertService.ShowCustomerAlert(new BleAccessView(Translations.HOMEVIEW_PARKANDRIDE, BleAccessDeviceType.ParkAndRide));
            });
            // Both flags are reset together, whichever of the two access popups has closed.
            MessagingCenter.Subscribe<Application>(this, AppMessage.OpenBikeParkClosed, sender =>
            {
                this._bikeParkOpened = false;
                this._parkNRideOpened = false;
            });

            // No content exists yet for the patrimony layer.
            GoToPatrimonyCommand = new Command(async () =>
                await Application.Current.MainPage.DisplayAlert(Translations.HOMEVIEW_PATRIMONY, Translations.HOMEVIEW_AVAILABLESOON, Translations.GLOBAL_ERRORMODAL_RETURN));

            // Parking on a disabled bay is paid with a vehicle holding the disability badge, so
            // only those vehicles are listed.
            GoToPmrParkingCommand = new Command(async () =>
                await Application.Current.MainPage.Navigation.PushAsync(new VehicleListView(null, true), true));

            // Takes the tapped place as the command parameter. A null parameter does nothing;
            // otherwise the device's maps app opens on the place's coordinates in driving mode.
            GoToPmrNavigationCommand = new Command<Place>(async place =>
            {
                if (place != null)
                {
                    await Xamarin.Essentials.Map.OpenAsync(new Location(place.Position.Latitude, place.Position.Longitude),
                        new MapLaunchOptions { NavigationMode = NavigationMode.Driving });
                }
            });

            GoToResidentRequestCommand = new Command(async () =>
                await Application.Current.MainPage.Navigation.PushAsync(new ResidentRequestView(), true));

            // Any change of tickets, vehicles or profile rebuilds the activations strip from the
            // providers' caches; new stops are turned into pins once their refresh has ended.
            MessagingCenter.Subscribe<Application>(this, AppMessage.TravelTicketActivationUpdated, sender => RefreshActivations());
            MessagingCenter.Subscribe<Application>(this, AppMessage.TravelTicketActivated, sender => RefreshActivations());
            MessagingCenter.Subscribe<Application>(this, AppMessage.TravelTicketPassengerAdded, sender => RefreshActivations());
            MessagingCenter.Subscribe<Application>(this, AppMessage.ParkingTicketCreated, sender => RefreshActivations());
            MessagingCenter.Subscribe<Application>(this, AppMessage.BikeRentalTicketCreated, sender => RefreshActivations());
            MessagingCenter.Subscribe<Application>(this, AppMessage.VehicleCreated, sender => RefreshActivations());
            MessagingCenter.Subscribe<Application>(this, AppMessage.VehicleDeleted, sender => RefreshActivations());
            MessagingCenter.Subscribe<Application>(this, AppMessage.CustomerProfileUpdate, sender => RefreshActivations());
            // Rebuilds the transport layer from the provider's cache only; existing pins are
            // changed the next time AddPinsInZone runs.
            MessagingCenter.Subscribe<Application>(this, AppMessage.TravelStationsLoaded, async sender => await LoadTransportStations());
        }

        /// <summary>
        /// Shows the rider's bike ticket when one is held, otherwise opens the order of a new one
        /// at the configured deposit and hourly prices.
        /// </summary>
        private async Task GoToBikeRental()
        {
            try
            {
                // The loading page is shown through a main thread post. The finally block hides it
                // on every exit, including both early returns and a caught exception.
                Device.BeginInvokeOnMainThread(() => this._loadingPageService.ShowLoadingPage());

                var ticket = this._bikeRentalTicketActivationsProvider.Get();
                if (ticket != null)
                {
                    // The two rental service calls run one after the other. Either failure drops
                    // to the catch block, which shows the connection error instead of the ticket.
                    var activation = new BikeRentalProductActivatedModel(ticket)
                    {
                        BikeRentsPendingCount = (await this._bikeRentalService.GetBikes(CancellationToken.None)).Count(),
                        BikeRentsEstimateAmount = await this._bikeRentalService.GetEstimateRentalAmount(CancellationToken.None)
                    };

                    // The carousel gets the single activation both as the item to show and as the
                    // whole list to page through.
                    await Application.Current.MainPage.Navigation.PushModalAsync(new ETicketsCarouselView(activation, new[] { activation }));
                    return;
                }

                var configuration = await this._productConfigurationVersionProvider.GetAsync(CancellationToken.None);
                // Each price is the first order item of its type. A null configuration yields null
                // for both, so the check below catches a missing configuration as well as a
                // missing product.
                var productHour = configuration?.ToProductOrderItems(ProductOrderType.BikeRentalHour).FirstOrDefault();
                var productDeposit = configuration?.ToProductOrderItems(ProductOrderType.BikeRentalDeposit).FirstOrDefault();

                if (productHour == null || productDeposit == null)
                {
                    await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE,
                        Translations.GLOBAL_ERRORMODAL_UNABLECONNECT, Translations.GLOBAL_ERRORMODAL_RETURN);
                    return;
                }

                // The deposit price is passed first and the hourly price second.
                await Application.Current.MainPage.Navigation.PushAsync(new CompleteOrderView(productDeposit.Price, productHour.Price), true);
            }
            catch (Exception e)
            {
                // Any failure, from the providers, the services or the navigation, is reported to
                // App Center crash tracking, and the same generic connection alert is shown.
                Crashes.TrackError(e);
                await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE,
                    Translations.GLOBAL_ERRORMODAL_UNABLECONNECT, Translations.GLOBAL_ERRORMODAL_RETURN);
            }
            finally
            {
                Device.BeginInvokeOnMainThread(() => this._loadingPageService.HideLoadingPage());
            }
        }

        /// <summary>
        /// Removes all ten subscriptions made in the constructor, the door closing message
        /// included, once the instance is finalized.
        /// </summary>
        ~HomePageMapViewModel()
        {
            MessagingCenter.Unsubscribe<Application>(this, AppMessage.TravelTicketActivationUpdated);
            MessagingCenter.Unsubscribe<Application>(this, AppMessage.TravelTicketActivated);
            MessagingCenter.Unsubscribe<Application>(this, AppMessage.TravelTicketPassengerAdded);
            MessagingCenter.Unsubscribe<Application>(this, AppMessage.ParkingTicketCreated);
            MessagingCenter.Unsubscribe<Application>(this, AppMessage.BikeRentalTicketCreated);
            MessagingCenter.Unsubscribe<Application>(this, AppMessage.VehicleCreated);
            MessagingCenter.Unsubscribe<Application>(this, AppMessage.VehicleDeleted);
            MessagingCenter.Unsubscribe<Application>(this, AppMessage.CustomerProfileUpdate);
            MessagingCenter.Unsubscribe<Application>(this, AppMessage.TravelStationsLoaded);
            MessagingCenter.Unsubscribe<Application>(this, AppMessage.OpenBikeParkClosed);
        }

        internal void OnActivate()
        {
            // A fresh source is created on each activation, since OnDeactivate disposes the
            // previous one.
            this._cts = new CancellationTokenSource();

            this.RefreshActivations();
        }

        protected void RefreshActivations()
        {
            // The whole rebuild runs as one post to the main thread, where the bound
            // CurrentActivations collection is changed. Callers therefore return before the strip
            // is updated.
            Device.BeginInvokeOnMainThread(() =>
            {
                // A null list from the provider is treated as no travel activations, so the loop
                // below just does nothing.
                var activations = this._activationsProvider.Get()?
                        .Select(x => new TravelProductActivatedModel(x))
                    ?? Enumerable.Empty<TravelProductActivatedModel>();

                foreach (var activation in activations)
                {
                    // An entry with the same ActivationId is replaced rather than duplicated, so
                    // running this again after each message keeps one entry per activation.
                    var oldActivation = CurrentActivations
                        .FirstOrDefault(x => x is TravelProductActivatedModel travelTicket && travelTicket.ActivationId == activation.ActivationId);

                    if (oldActivation != null)
                    {
                        CurrentActivations.Remove(oldActivation);
                    }

                    // The activation time comes from a separate provider keyed by ActivationId.
                    // When it has none, the model keeps the value its constructor gave it.
                    var activatedAt = this._activationDateProvider.Get(activation.ActivationId);

                    if (activatedAt.HasValue)
                    {
                        activation.ActivatedAt = activatedAt.Value;
                    }

                    // The callback captures this exact model. On expiry it clears the provider's
                    // expired entries and removes only this model from the strip.
                    activation.ExpirationOccured = () =>
                    {
                        _activationsProvider.ClearExpired();

                        this.CurrentActivations
                            .Remove(activation as ProductActivatedModel);
                    };

                    CurrentActivations.Add(activation);
                }

                // A null provider result skips the whole parking block; an empty one adds nothing.
                var parkingTickets = this._parkingActivationsProvider.Get()
                    ?.Select(x => new ParkingProductActivatedModel(x));

                if (parkingTickets != null)
                {
                    foreach (var parkingTicket in parkingTickets)
                    {
                        // A parking entry is identified by asset URI, licence plate and disability
                        // flag together. The same vehicle on another asset counts as a different
                        // entry.
                        var oldParkingTicket = CurrentActivations
                            .FirstOrDefault(x => x is ParkingProductActivatedModel parkingActivation &&
                                                 parkingActivation.AssetUri == parkingTicket.AssetUri &&
                                                 parkingActivation.Vehicle.LicensePlate ==
                                                 parkingTicket.Vehicle.LicensePlate &&
                                                 parkingActivation.Vehicle.IsPmr == parkingTicket.Vehicle.IsPmr);

                        if (oldParkingTicket != null)
                        {
                            CurrentActivations.Remove(oldParkingTicket);
                            // Its one-second refresh timer goes with it.
                            oldParkingTicket.Dispose();
                        }

                        parkingTicket.ExpirationOccured = () =>
                        {
                            _parkingActivationsProvider.ClearExpired();

                            this.CurrentActivations
                                .Remove(parkingTicket as ProductActivatedModel);
                        };

                        // Only tickets still valid are shown. A ticket that ended a minute ago is
                        // built, but it is never added, while its older copy has already been
                        // removed above.
                        if (parkingTicket.ValidUntil.UtcDateTime > DateTimeOffset.UtcNow)
                        {
                            CurrentActivations.Add(parkingTicket);
                        }
                    }
                }

                // At most one bike rental ticket is held, so the strip carries at most one bike
                // rental entry.
                var bikeRentalTicket = this._bikeRentalTicketActivationsProvider.Get();

                if (bikeRentalTicket != null)
                {
                    var bikeRentalTicketActivation =
                        new BikeRentalProductActivatedModel(bikeRentalTicket);

                    // Any bike rental model already in the strip is replaced, whatever ticket it
                    // was built from.
                    var oldBikeRentalTicket = this.CurrentActivations
                        .FirstOrDefault(x => x is BikeRentalProductActivatedModel);

                    if (oldBikeRentalTicket != null)
                    {
                        CurrentActivations.Remove(oldBikeRentalTicket);
                        // Its one-second refresh timer goes with it.
                        oldBikeRentalTicket.Dispose();
                    }

                    // On expiry the provider is asked to refresh its ticket with its second
                    // argument set to true, and this model leaves the strip.
                    bikeRentalTicketActivation.ExpirationOccured = () =>
                    {
                        _bikeRentalTicketActivationsProvider.RefreshAsync(CancellationToken.None, true);

                        this.CurrentActivations
                            .Remove(bikeRentalTicketActivation as ProductActivatedModel);
                    };

                    CurrentActivations.Add(bikeRentalTicketActivation);
                }

                // Raised after all three groups have been processed, so a binding sees the final
                // count once.
                this.OnPropertyChanged(nameof(HasActivations));
                this.OnPropertyChanged(nameof(ShowResidentTeaser));

                // Runs last, inside the same main thread post, so QuickAccessContract changes on
                // the thread that serves its bindings.
                SetQuickAccessContract();
            });
        }

        /// <summary>
        /// Public, so other classes can re-read the quick access contract without rebuilding the
        /// activations strip.
        /// </summary>
        public void SetQuickAccessContract()
        {
            this.QuickAccessContract = this._quickAccessTransportTicketProvider.GetQuickAccessContract();
        }

        internal void OnDeactivate()
        {
            // Calling OnDeactivate twice reaches Cancel on an already disposed source, which
            // throws ObjectDisposedException. That exception is caught and reported instead of
            // propagating.
            if (this._cts != null)
            {
                try
                {
                    this._cts?.Cancel();
                    this._cts?.Dispose();
                }
                catch (ObjectDisposedException exception)
                {
                    Crashes.TrackError(exception);
                }
            }
        }

        /// <summary>
        /// Requires OnActivate to have run; cancellation through OnDeactivate surfaces as an
        /// exception from the service call.
        /// </summary>
        public async Task LoadBikeStations()
        {
            var result = await this._bikeRentalService.GetBikeStations(_cts.Token);

            // The Id is built from latitude and longitude, joined by a hyphen. The query is
            // deferred and runs only when BikeStations is enumerated.
            var bikeStations = result
                .Select(station => new Place
                {
                    Id = station.Latitude + "-" + station.Longitude,
                    Position = new Position(station.Latitude, station.Longitude),
                    Label = station.Name,
                    Type = PinType.Place,
                    Icon = BitmapDescriptorFactory.FromStream(
                        HomeMapPinsProvider.LoadPinIcon(HomePagePinType.BikeRental, "")),
                    PinInfo = new BikeStationPinInformationModel
                    {
                        Type = HomePagePinType.BikeRental,
                        TotalSlots = station.TotalSlots,
                        AvailableBikes = station.AvailableBikes,
                        FreeSlots = station.FreeSlots,
                        Name = station.Name
                    }
                });

            // BikeStations is set inside LoadBeachBikeStation, and the extra station it may return
            // is not needed here.
            this.LoadBeachBikeStation(bikeStations);
        }

        /// <summary>
        /// Sets BikeStations to the given stations, plus one fixed extra station when the current
        /// UTC time lies strictly between two constant instants given in UTC+2. Returns that extra
        /// station, or null outside the window.
        /// </summary>
        public Place LoadBeachBikeStation(IEnumerable<Place> bikeStations)
        {
            var date = DateTimeOffset.UtcNow;
            var filterDateMin = new DateTimeOffset(2021, 6, 1, 0, 0, 0, TimeSpan.FromHours(2));
            var filterDateMax = new DateTimeOffset(2021, 8, 31, 0, 0, 0, TimeSpan.FromHours(2));

            // Both bounds are exclusive, and the check runs at load time only. A list loaded just
            // before the window keeps lacking the extra station until the next load.
            if (date > filterDateMin && date < filterDateMax)
            {
                var beachBikeStation = new Place
                {
                    Id = "43.529826-3.865814",
                    Position = new Position(43.529826, 3.865814),
                    Label = "VéloMagg Plage",
                    Type = PinType.SearchResult,
                    Icon = BitmapDescriptorFactory.FromStream(
                        HomeMapPinsProvider.LoadPinIcon(HomePagePinType.BeachBikeRental, "")),
                    PinInfo = new BeachBikeStationPinInformationModel
                    {
                        Type = HomePagePinType.BeachBikeRental
                    }
                };

                // Concat is deferred too, so the extra station's Place is rebuilt together with
                // the others on each enumeration.
                this.BikeStations = bikeStations.Concat(new[] { beachBikeStation });

                return beachBikeStation;
            }
            else
            {
                this.BikeStations = bikeStations;
                return null;
            }
        }

        public async Task LoadTransportStations()
        {
            // Reads the cached stations. When nothing is cached, a refresh is started and
            // TransportStations keeps its previous value, which is empty on the first load.
            var result = _transportStationsProvider.Get();

            if (result != null && result.Content != null)
            {
                // Deferred like the other layers: AddPinsInZone re-runs this Select, and each new
                // Place carries the station Id in PlatformsId for the departures lookup.
                var transportStations = result.Content
                                ?.Select(station => new Place
                                {
                                    Id = station.Latitude + "-" + station.Longitude,
                                    Position = new Position(station.Latitude, station.Longitude),
                                    Label = station.Name,
                                    Type = PinType.Place,
                                    Icon = BitmapDescriptorFactory.FromStream(
                                        HomeMapPinsProvider.LoadPinIcon(HomePagePinType.Transport, "")),
                                    PinInfo = new TransportPlatformPinInformationModel
                                    {
                                        Type = HomePagePinType.Transport,
                                        PlatformsId = station.Id
                                    },
                                });
                this.TransportStations = transportStations;
            }
            else
            {
                await this._transportStationsProvider.RefreshAsync(true, CancellationToken.None, true);
            }
        }

        public async Task LoadPmrParkings()
        {
            // Requires OnActivate to have run, since the request uses the token of _cts.
            var result = await _pmrParkingService.GetPmrParking(_cts.Token);

            var pmrParkings = result
                .Select(parking => new Place
                {
                    Id = parking.Id,
                    Position = new Position(parking.Latitude, parking.Longitude),
                    Label = parking.Occupied == null
                                    ? Translations.HOMEVIEW_PARKINGTAB_UNKNOW
                                    : parking.Occupied.Value
                                        ? Translations.HOMEVIEW_PARKINGTAB_OCCUPIED
                                        : Translations.HOMEVIEW_PARKINGTAB_FREE,
                    Type = PinType.Place,
                    Icon = BitmapDescriptorFactory.FromStream(
                       HomeMapPinsProvider.LoadPinIcon(HomePagePinType.ParkingPMR,
                           parking.Occupied == null
                                   ? "unknow"
                                   : parking.Occupied.Value
                                       ? "occupied"
                                       : "free")),
                    PinInfo = new PmrParkingPinInformationModel
                    {
                        Type = HomePagePinType.ParkingPMR
                    },
                });

            this.PmrParkings = pmrParkings;
        }

        public async Task LoadStreetParkings()
        {
            // A null result or null Content throws here; the exception goes to the awaiting
            // caller.
            var result = await _assetsService.GetLatestAssetsVersion(_cts.Token);

            var streetParkings = result.Content
                .Select(parking => new Place
                {
                    Id = parking.Id.ToString(),
                    Position = new Position(parking.Latitude, parking.Longitude),
                    Label = string.Format(Translations.PARKINGLOCATIONMAPVIEWMODEL_PINLABEL, parking.AreaType, parking.Number),
                    Type = PinType.Generic,
                    Icon = BitmapDescriptorFactory.FromStream(
                        MapAssetsProvider.LoadPinIcon(parking.AreaType, false)),
                    PinInfo = new StreetParkingPinInformationModel
                    {
                        Type = HomePagePinType.StreetParking,
                        PinId = parking.Id,
                        Zone = parking.AreaType,
                        Number = parking.Number,
                        Uri = parking.ExternalId
                    }
                });

            this.StreetParkings = streetParkings;
            // The street lines are read synchronously, right after the bays, from the line
            // service.
            this.StreetParkingLines = _streetLineService.GetStreets();
        }

        /// <summary>
        /// Matches bay numbers by prefix and returns a bay only when exactly one number starts with
        /// the text typed. With bays 12, 120 and 121, "12" matches three and returns null, while
        /// "120" returns bay 120.
        /// </summary>
        public Place SearchStreetParking(string number)
        {
            // StreetParkings stays empty until LoadStreetParkings has run, so both searches find
            // nothing before that load.
            if (StreetParkings.Any())
            {
                // The cast holds because every place in StreetParkings is built by
                // LoadStreetParkings with a StreetParkingPinInformationModel.
                var foundPlaces = StreetParkings.Where(x => ((StreetParkingPinInformationModel)x.PinInfo).Number.ToString().StartsWith(number));
                // Count and First each enumerate the deferred query, and therefore the deferred
                // layer, once more.
                if (foundPlaces != null && foundPlaces.Count() == 1)
                {
                    var parking = foundPlaces.First();
                    AddPinsInZone(new Location(parking.Position.Latitude, parking.Position.Longitude), HomePagePinType.StreetParking);

                    return ShowStreetParking(parking);
                }

                return null;
            }
            else return null;
        }

        /// <summary>
        /// Exact match on the bay number as text; when two bays share a number, the first in
        /// service order is taken.
        /// </summary>
        public Place FindStreetParking(string number)
        {
            if (StreetParkings.Any())
            {
                // "12" matches only a bay numbered 12, never 120.
                var parking = StreetParkings.FirstOrDefault(x => ((StreetParkingPinInformationModel)x.PinInfo).Number.ToString() == number);
                if (parking != null)
                {
                    AddPinsInZone(new Location(parking.Position.Latitude, parking.Position.Longitude), HomePagePinType.StreetParking);

                    return ShowStreetParking(parking);
                }

                return null;
            }
            else return null;
        }

        /// <summary>
        /// AddPinsInZone shows the pins around the bay only on the main thread's next turn, so the
        /// bay's own pin is added at once when the map does not hold it yet: the caller selects
        /// it on the map right away.
        /// </summary>
        private Place ShowStreetParking(Place parking)
        {
            // The check is by position, because StreetParkings hands out new Place objects on each
            // enumeration.
            if (!_pins.Any(x => x.Position == parking.Position))
            {
                parking.IsVisible = true;
                _pins.Add(parking);
            }

            // Returns the instance held by _pins, which may be an older copy of the bay, so the
            // caller selects the object the map actually shows.
            return _pins.FirstOrDefault(x => x.Position == parking.Position);
        }

        /// <summary>
        /// Shows, within 400 metres of zone, the pins of the layer named by pinType and hides every
        /// pin of the other layers. Being async void, it returns to its caller before any pin has
        /// changed, and its exceptions cannot be awaited by the caller.
        /// </summary>
        internal async void AddPinsInZone(Location zone, HomePagePinType pinType)
        {
            await Task.Run(() =>
            {
                // All changes to _pins and to pin visibility happen inside this main thread post,
                // since _pins is the collection the map binds to.
                Device.BeginInvokeOnMainThread(() => {
                //Transport stations
                foreach (var station in TransportStations)
                    {
                        // The layer yields new Place objects on each pass, so an existing pin is
                        // found by layer type and position instead of by reference.
                        var pin = _pins.FirstOrDefault(x => x.PinInfo.Type == HomePagePinType.Transport && x.Position == new Position(station.Position.Latitude, station.Position.Longitude));

                        if (pinType == HomePagePinType.Transport)
                        {
                            // The distance is in kilometres and the threshold is strict. A stop
                            // 0.35 km from the zone is shown or added, while one at 0.5 km has its
                            // existing pin hidden and is not added.
                            var distance = zone.CalculateDistance(station.Position.Latitude, station.Position.Longitude, DistanceUnits.Kilometers);
                            if (distance < 0.4)
                            {
                                if (pin == null)
                                {
                                    station.IsVisible = true;
                                    _pins.Add(station);
                                }
                                else
                                {
                                    pin.IsVisible = true;
                                }
                            }
                            else if (pin != null) pin.IsVisible = false;
                        }
                        else if (pin != null) pin.IsVisible = false;

                    }

                //Bike stations
                foreach (var station in BikeStations)
                    {
                        var pin = _pins.FirstOrDefault(x => x.PinInfo.Type == HomePagePinType.BikeRental && x.Position == new Position(station.Position.Latitude, station.Position.Longitude));

                        // Choosing the beach station's pin type also selects the bike layer, so
                        // the pins around the beach station show up with it.
                        if (pinType == HomePagePinType.BikeRental || pinType == HomePagePinType.BeachBikeRental)
                        {
                            var distance = zone.CalculateDistance(station.Position.Latitude, station.Position.Longitude, DistanceUnits.Kilometers);
                            if (distance < 0.4)
                            {
                                if (pin == null)
                                {
                                    station.IsVisible = true;
                                    _pins.Add(station);
                                }
                                else
                                {
                                    pin.IsVisible = true;
                                }
                            }
                            else if (pin != null) pin.IsVisible = false;
                        }
                        else if (pin != null) pin.IsVisible = false;
                    }

                //Pmr parkings
                foreach (var station in PmrParkings)
                    {
                        // PMR spots are matched on label as well as position. A spot whose
                        // occupancy label changed since the last call is not found here and is
                        // added as a fresh pin; the pin of its former occupancy is hidden.
                        var pin = _pins.FirstOrDefault(x => x.PinInfo.Type == HomePagePinType.ParkingPMR && x.Position == new Position(station.Position.Latitude, station.Position.Longitude) && x.Label == station.Label);
                        foreach (var former in _pins.Where(x => x.PinInfo.Type == HomePagePinType.ParkingPMR && x.Position == station.Position && x.Label != station.Label))
                            former.IsVisible = false;

                        if (pinType == HomePagePinType.ParkingPMR)
                        {
                            var distance = zone.CalculateDistance(station.Position.Latitude, station.Position.Longitude, DistanceUnits.Kilometers);
                            if (distance < 0.4)
                            {
                                if (pin == null)
                                {
                                    station.IsVisible = true;
                                    _pins.Add(station);
                                }
                                else
                                {
                                    pin.IsVisible = true;
                                }
                            }
                            else if (pin != null) pin.IsVisible = false;
                        }
                        else if (pin != null) pin.IsVisible = false;
                    }

                //Street parkings
                foreach (var station in StreetParkings)
                    {
                        // Street bays follow the same rules as stops: matched by position, shown
                        // within 0.4 km when their layer is chosen, hidden otherwise.
                        var pin = _pins.FirstOrDefault(x => x.PinInfo.Type == HomePagePinType.StreetParking && x.Position == new Position(station.Position.Latitude, station.Position.Longitude));

                        if (pinType == HomePagePinType.StreetParking)
                        {
                            var distance = zone.CalculateDistance(station.Position.Latitude, station.Position.Longitude, DistanceUnits.Kilometers);
                            if (distance < 0.4)
                            {
                                if (pin == null)
                                {
                                    station.IsVisible = true;
                                    _pins.Add(station);
                                }
                                else
                                {
                                    pin.IsVisible = true;
                                }
                            }
                            else if (pin != null) pin.IsVisible = false;
                        }
                        else if (pin != null) pin.IsVisible = false;
                    }
                });
            });
        }

        /// <summary>
        /// Lets other classes in the assembly raise a change. A null name, the default, signals by
        /// convention that all properties changed.
        /// </summary>
        internal void RaisePropertyChanged(string propertyName = null)
        {
            this.OnPropertyChanged(propertyName);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers the event is null and nothing happens.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
