/*
 * View model for a list of the customer's vehicles that can be narrowed to PMR vehicles only, and
 * from which a vehicle can be deleted or a parking purchase started. The list is reloaded on
 * construction, on every VehicleCreated message from MessagingCenter, and after each successful
 * delete, always through GetVehiclesList. Pay takes the chosen vehicle and AssetUri, fetches the
 * parking offer profiles, and opens a page that depends on how many profiles and offers come back.
 * IsLoading, the loading page service and CancellationTokenSource are the state shared between
 * these flows.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Braverix.MTicket.Shared.Parking;
using Braverix.MTicket.Shared.Vehicle;
using MobileTicket.Forms.Annotations;
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Content.Views.ParkingTickets;
using MobileTicket.Forms.ExtensionMethods;
using MobileTicket.Forms.Infrastructure.Cancellation;
using MobileTicket.Forms.Localisation;
using MobileTicket.Forms.Messages;
using MobileTicket.Forms.Services;
using Xamarin.Forms;

namespace MobileTicket.Forms.Content.ViewModels.ParkingTickets
{
    /// <summary>
    /// Implements IHaveCancellationTokenSource so that outside code can cancel the token used when
    /// the list is filled and when a vehicle is deleted.
    /// </summary>
    public class VehicleListViewModel : INotifyPropertyChanged, IHaveCancellationTokenSource
    {
        readonly ICustomerVehicleService _vehicleService;
        readonly ILoadingPageService _loadingPageService;
        readonly INetworkService _networkService;
        readonly IParkingTicketService _parkingTicketService;
        readonly IProvideParkingOffer _parkingOfferProvider;
        readonly IProvideProductConfigurationVersion _productConfigurationVersionProvider;
        bool _isLoading;
        /// <summary>
        /// Asset the parking offers are requested for; Pay does nothing while it is blank.
        /// </summary>
        string _assetUri;

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                // Skipping equal values means bindings are notified only when the value actually
                // changes.
                if (value == _isLoading)
                {
                    return;
                }
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        public string AssetUri { 
            get { return _assetUri; }
            set
            {
                if (value == _assetUri)
                {
                    return;
                }
                _assetUri = value;
                OnPropertyChanged(nameof(AssetUri));
                // CanBuy has no setter and is computed from AssetUri, so its change notice must be
                // raised here or bound controls would keep a stale value.
                OnPropertyChanged(nameof(CanBuy));
            }
        }

        public bool CanBuy => !string.IsNullOrWhiteSpace(AssetUri);
        public ObservableCollection<VehicleResult> Vehicles { get; set; }

        public VehicleListViewModel(ICustomerVehicleService vehicleService,
                                     ILoadingPageService loadingPageService,
                                     INetworkService networkService,
                                     IParkingTicketService parkingTicketService,
                                     IProvideParkingOffer parkingOfferProvider,
                                     IProvideProductConfigurationVersion productConfigurationVersionProvider)
        {
            _vehicleService = vehicleService;
            _loadingPageService = loadingPageService;
            _networkService = networkService;
            _parkingTicketService = parkingTicketService;
            _parkingOfferProvider = parkingOfferProvider;
            _productConfigurationVersionProvider = productConfigurationVersionProvider;
            // Reloads the list whenever another screen publishes VehicleCreated, so a newly added
            // vehicle appears without reopening this page.
            MessagingCenter.Subscribe<Application>(this, AppMessage.VehicleCreated, (obj) => {
                OnActivate();
            });
            // The collection is created before the first OnActivate, because the list fill clears
            // and adds to it.
            Vehicles = new ObservableCollection<VehicleResult>();
            OnActivate();
        }

        public INavigation Navigation { get; internal set; }
        /// <summary>
        /// Read on every reload, so changing it has no effect until the next OnActivate.
        /// </summary>
        public bool PmrOnly { get; internal set; }
        public CancellationTokenSource CancellationTokenSource { get; set; } = new CancellationTokenSource();

        /// <summary>
        /// Removes the MessagingCenter subscription when the garbage collector finalizes the
        /// instance; until then, VehicleCreated messages keep reloading the list.
        /// </summary>
        ~VehicleListViewModel()
        {
            MessagingCenter.Unsubscribe<Application>(this, AppMessage.VehicleCreated);
        }

        /// <summary>
        /// Queues the reload on the UI thread, so the service call in GetVehiclesList runs there as
        /// well.
        /// </summary>
        public void OnActivate()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                GetVehiclesList();
            });
        }

        void GetVehiclesList()
        {
            // The vehicle list is fetched before the UI update is queued; only the clear and
            // refill of the bound collection run in the nested main-thread callback.
            var cars = _vehicleService.GetVehicleList();
            
            Device.BeginInvokeOnMainThread(() =>
            {
                Vehicles.Clear();
                foreach (var c in cars)
                {
                    // With PmrOnly set, non-PMR vehicles are skipped. For example, two PMR cars
                    // among five leave two rows.
                    if(PmrOnly && !c.IsPmr){ continue; }
                    // A cancelled token ends the fill, leaving only the vehicles added so far, or
                    // an empty list if cancellation came first.
                    if (CancellationTokenSource.Token.IsCancellationRequested) break;
                    Vehicles.Add(c);
                }
            });
        }

        /// <summary>
        /// Asks for confirmation, deletes the vehicle through the service and then rebuilds the
        /// list.
        /// </summary>
        public async Task DeleteVehicle(VehicleResult e)
        {
            // The license plate is the dialog title, with an empty string used when the plate is
            // null.
            var confirmDeletion = await Application.Current.MainPage.DisplayAlert(e.LicensePlate ?? "",
                                                                                  Translations.VEHICLELISTVIEWMODEL_COMFIRMDELETION_MESSAGE,
                                                                                  Translations.VEHICLELISTVIEWMODEL_COMFIRMDELETION_YES,
                                                                                  Translations.VEHICLELISTVIEWMODEL_COMFIRMDELETION_NO);
            if (!confirmDeletion) { return; }
            try
            {
                // IsLoading stays true for the whole delete and is reset in the finally block on
                // success, on error and on cancellation alike.
                IsLoading = true;
                await _vehicleService.DeleteVehicle(e.Id, CancellationTokenSource.Token);
                // The list is reloaded only after a delete that did not throw.
                GetVehiclesList();
            }
            catch (NetworkInformationException)
            {
                // A connection failure shows the no-connection message and is not reported to
                // Crashes.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE,
                                                                    Translations.GLOBAL_ERRORMODAL_UNABLECONNECT,
                                                                    Translations.GLOBAL_ERRORMODAL_RETURN);
                });
            }
            catch (Exception e1)
            {
                // Any other failure is reported to App Center before the generic delete error is
                // shown.
                Crashes.TrackError(e1);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE,
                                                                    Translations.VEHICLELISTVIEWMODEL_DELETE_ERRORMESSAGE,
                                                                    Translations.GLOBAL_ERRORMODAL_RETURN);
                });
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Starts a parking purchase for the chosen vehicle at AssetUri, opening the page that
        /// matches the returned offers or showing an alert.
        /// </summary>
        public async Task Pay(VehicleResult selectedVehicle)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(AssetUri))
                {
                    return;
                }
                // The finally block hides the loading page on every exit path, including the early
                // returns below.
                Device.BeginInvokeOnMainThread(() => _loadingPageService.ShowLoadingPage());

                // A PMR vehicle is first checked with IsPmrLd, and a true result blocks the
                // purchase with an alert.
                if (selectedVehicle.IsPmr)
                {
                    var isPmrLd = await _parkingOfferProvider.IsPmrLd(AssetUri,
                                                                      selectedVehicle.Id,
                                                                      CancellationToken.None);
                    if(isPmrLd)
                    {
                        await Application.Current.MainPage.DisplayAlert(Translations.VEHICLELISTVIEWMODEL_PMRLD_TITLE,
                                                                        Translations.VEHICLELISTVIEWMODEL_PMRLD_MESSAGE,
                                                                        Translations.GLOBAL_ERRORMODAL_RETURN);
                        return;
                    }
                }

                var profiles = (await _parkingOfferProvider.GetParkingOfferList(AssetUri,
                                                                                selectedVehicle.Id,
                                                                                CancellationToken.None)).ToList();
                // Exactly one profile with exactly one offer skips the choice screens.
                if (profiles.Count == 1 && profiles.First().Offers.Count == 1) //direct buy
                {
                    // Every branch that navigates calls StartBuyingProcess before pushing its
                    // page.
                    _parkingTicketService.StartBuyingProcess();
                    var config = await _productConfigurationVersionProvider.GetAsync(CancellationToken.None);
                    // A missing configuration means the offer's product type cannot be found, so
                    // the purchase stops with the no-connection message.
                    if (config == null)
                    {
                        await Xamarin.Forms.Device.InvokeOnMainThreadAsync(() =>
                        {
                            return Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE,
                                                                             Translations.GLOBAL_ERRORMODAL_UNABLECONNECT, Translations.GLOBAL_ERRORMODAL_RETURN);
                        });

                        return;
                    }

                    var productType = config.GetProductType(profiles.First().Offers.First().Id);
                    // For parking-hours products, SetParkingOfferView receives the single offer;
                    // other types go to BuyParkingOfferView with the profile's offer list.
                    if (productType == ProductOrderType.ParkingHours)
                    {
                        await Application.Current.MainPage.Navigation.PushAsync(
                            new SetParkingOfferView(new VehicleModel(selectedVehicle),
                                                    profiles.First().Offers.First()));
                    }
                    else
                    {
                        await Application.Current.MainPage.Navigation.PushAsync(
                            new BuyParkingOfferView(new VehicleModel(selectedVehicle),
                                                    profiles.First().Offers));
                    }
                }
                else if (profiles.Count == 1 &&
                    profiles.First().Offers.Any()) //1 profile multiple offers
                {
                    _parkingTicketService.StartBuyingProcess();
                    await Application.Current.MainPage.Navigation.PushAsync(
                        new BuyParkingOfferView(new VehicleModel(selectedVehicle), profiles.First().Offers));
                }
                else if (profiles.Any()) //multiple profiles
                {
                    _parkingTicketService.StartBuyingProcess();
                    await Application.Current.MainPage.Navigation.PushAsync(
                        new ParkingOfferProfilesView(new VehicleModel(selectedVehicle), profiles));
                }
                else
                {
                    // No profiles at all means nothing can be sold for this asset and vehicle.
                    await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE,
                                                                    Translations.PARKINGLOCATIONMAPVIEW_NOPROFILE,
                                                                    Translations.GLOBAL_ERRORMODAL_RETURN);
                }
            }
            catch (NetworkInformationException)
            {
                await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE,
                                                                Translations.GLOBAL_ERRORMODAL_UNABLECONNECT,
                                                                Translations.GLOBAL_ERRORMODAL_RETURN);
            }
            catch (Exception e)
            {
                // Unexpected errors show the asset error first and are reported to Crashes only
                // after the user dismisses the alert.
                await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE,
                                                                Translations.PARKINGLOCATIONMAPVIEW_ASSETERROR,
                                                                Translations.GLOBAL_ERRORMODAL_RETURN);
                Crashes.TrackError(e);
            }
            finally
            {
                Device.BeginInvokeOnMainThread(() => _loadingPageService.HideLoadingPage());
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
