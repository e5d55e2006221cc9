/*
 * Builds the list of travel ticket contracts the user can activate, and activates one of them.
 * GetContracts reads the cached contracts, activations and product configuration from the
 * providers, may add a free-ride row, and fills the bound Contracts collection in place. That
 * rebuild runs at construction, after the refresh command has reloaded every provider, and
 * whenever one of four MessagingCenter messages arrives. ActivateTicket checks connectivity and
 * asks for confirmation. It then activates either a contract by Id or a free-ride product by
 * ProductId, schedules expiry notifications for long-valid tickets and opens a report page. The
 * loading page and IsLoading are switched on the main thread around these steps.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MobileTicket.Forms.Annotations;
using MobileTicket.Forms.Configuration;
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Content.Views.TravelTickets;
using MobileTicket.Forms.ExtensionMethods;
using MobileTicket.Forms.Localisation;
using MobileTicket.Forms.Messages;
using MobileTicket.Forms.Services;
using Microsoft.AppCenter.Crashes;
using Braverix.MTicket.Shared.ConfigVersion;
using Braverix.MTicket.Shared.Transport;
using Xamarin.Forms;
using MobileTicket.Forms.Content.Views;

namespace MobileTicket.Forms.Content.ViewModels.TravelTickets
{
    public class ActivateTravelTicketViewModel : INotifyPropertyChanged
    {
        #region Service providers
        private readonly IProvideProductConfigurationVersion _productConfigurationVersionProvider;
        private readonly IProvideContracts _contractsProvider;
        private readonly ILoadingPageService _loadingPageService;
        private readonly IProvideActivations _activationsProvider;
        private readonly IParkingActivationsProvider _parkingActivationsProvider;
        private readonly INotificationService _notificationService;
        private readonly IProvideNotificationInformation _notificationInformation;
        private readonly IProvideBikeRentalTicketActivations _bikeRentalTicketActivationsProvider;
        private readonly INetworkService _networkService;
        private readonly ICustomerProfileService _customerProfileService;
        private readonly ITravelTicketService _travelTicketService;
        #endregion

        
        private bool _isLoading;
        /// <summary>
        /// Created once in the constructor. Its token goes to both ActivateAsync calls, while the
        /// provider refreshes and the configuration load use CancellationToken.None.
        /// </summary>
        public CancellationTokenSource CancellationTokenSource { get; private set; }
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                // Notifies only on a real change, so setting the same value again raises no
                // PropertyChanged.
                if (value != _isLoading)
                {
                    _isLoading = value;
                    OnPropertyChanged();
                }
            }
        }

        private ObservableCollection<DisplayedContract> _contracts;

        public ObservableCollection<DisplayedContract> Contracts
        {
            get => _contracts;
            set
            {
                // Equals compares collection references here. GetContracts clears and refills the
                // existing instance, so the view learns of those changes from the
                // ObservableCollection's own events, not from this setter.
                if (!Equals(value, _contracts))
                {
                    _contracts = value;
                    OnPropertyChanged();
                }
            }
        }

        public DisplayedContract SelectedContract { get; set; }
        public ICommand RefreshContractListCommand { get; set; }
        public ICommand NavigateToBuyTravelTicketCommand { get; set; }
        public ICommand NavigateToActivateTravelTicketCommand { get; set; }

        /// <summary>
        /// Computed from the backing field, so it has no setter to raise notifications.
        /// GetContracts announces it by name after each rebuild. The constructor assigns the
        /// collection before anything reads this, so the field is not null.
        /// </summary>
        public bool HasContracts => _contracts.Any();

        //Members
        public INavigation Navigation { get; internal set; }

        public ActivateTravelTicketViewModel(ITravelTicketService travelTicketService,IProvideProductConfigurationVersion productConfigurationVersionProvider, IProvideContracts contractsProvider, ILoadingPageService loadingPageService, IProvideActivations activationsProvider, 
            IParkingActivationsProvider parkingActivationsProvider, INotificationService notificationService, IProvideNotificationInformation notificationInformation, 
            IProvideBikeRentalTicketActivations bikeRentalTicketActivationsProvider, INetworkService networkService, ICustomerProfileService customerProfileService)
        {
            _travelTicketService = travelTicketService;
            _productConfigurationVersionProvider = productConfigurationVersionProvider;
            _contractsProvider = contractsProvider;
            _loadingPageService = loadingPageService;
            _activationsProvider = activationsProvider;
            _parkingActivationsProvider = parkingActivationsProvider;
            _notificationService = notificationService;
            _notificationInformation = notificationInformation;
            _bikeRentalTicketActivationsProvider = bikeRentalTicketActivationsProvider;
            _networkService = networkService;
            _customerProfileService = customerProfileService;

            // Must be assigned before OnInitialize runs, because GetContracts starts with
            // Contracts.Clear().
            Contracts = new ObservableCollection<DisplayedContract>();
            CancellationTokenSource = new CancellationTokenSource();
            
            // The providers are refreshed one after another in this order, each forced and
            // reported (not silent); the bike rental refresh takes no force flag. The list is
            // rebuilt from the refreshed caches only after all five have completed.
            RefreshContractListCommand = new Xamarin.Forms.Command(async () =>
            {
                // IsLoading feeds a binding, so both changes to it are queued on the main thread.
                Device.BeginInvokeOnMainThread(() => IsLoading = true);
                await _contractsProvider.RefreshAsync(force: true, cancellationToken: CancellationToken.None, silently: false);
                await _activationsProvider.RefreshAsync(force: true, cancellationToken: CancellationToken.None, silently: false);
                await _parkingActivationsProvider.RefreshAsync(force: true, cancellationToken: CancellationToken.None, silently: false);
                await _bikeRentalTicketActivationsProvider.RefreshAsync(cancellationToken: CancellationToken.None, silently: false);
                await _customerProfileService.RefreshAsync(force: true, cancellationToken: CancellationToken.None);

                GetContracts();
                
                // Announces the refreshed activations, with Application.Current as sender,
                // matching the Subscribe<Application> calls below.
                Xamarin.Forms.MessagingCenter.Send(Application.Current, AppMessage.TravelTicketActivationUpdated);
                
                Device.BeginInvokeOnMainThread(() => IsLoading = false);
            });

            NavigateToBuyTravelTicketCommand = new Xamarin.Forms.Command(async () =>
            {
                await Application.Current.MainPage.Navigation.PushAsync(new BuyTravelTicketsView());
            });

            // The command parameter is cast directly, so anything other than a DisplayedContract
            // makes the cast throw.
            NavigateToActivateTravelTicketCommand = new Xamarin.Forms.Command<object>(async contract =>
            {
                await ActivateTicket((DisplayedContract)contract);
            });

            // Each message only rebuilds the list from the providers' current cached data and does
            // not refresh them.
            Xamarin.Forms.MessagingCenter.Subscribe<Application>(this, AppMessage.TravelTicketActivated,
                sender => GetContracts());

            Xamarin.Forms.MessagingCenter.Subscribe<Application>(this, AppMessage.TravelTicketPassengerAdded,
                sender => GetContracts());

            Xamarin.Forms.MessagingCenter.Subscribe<Application>(this, AppMessage.ContractCreated, sender => GetContracts());

            Xamarin.Forms.MessagingCenter.Subscribe<Application>(this, AppMessage.ContractsUpdated, sender => GetContracts());


            // Initialize the component
            OnInitialize();
        }

        /// <summary>
        /// Removes the same four subscriptions the constructor made. Until the finalizer runs, the
        /// handlers keep rebuilding the list.
        /// </summary>
        ~ActivateTravelTicketViewModel()
        {
            Xamarin.Forms.MessagingCenter.Unsubscribe<Application>(this, AppMessage.TravelTicketActivated);
            Xamarin.Forms.MessagingCenter.Unsubscribe<Application>(this, AppMessage.TravelTicketPassengerAdded);
            Xamarin.Forms.MessagingCenter.Unsubscribe<Application>(this, AppMessage.ContractCreated);
            Xamarin.Forms.MessagingCenter.Unsubscribe<Application>(this, AppMessage.ContractsUpdated);
        }

        /// <summary>
        /// Show and hide are queued to the main thread, while GetContracts runs on the calling
        /// thread between them.
        /// </summary>
        public void OnInitialize()
        {
            Device.BeginInvokeOnMainThread(() => { _loadingPageService.ShowLoadingPage(); });
            
            GetContracts();

            Device.BeginInvokeOnMainThread(() =>
            {
                _loadingPageService.HideLoadingPage();
            });
        }
        
        /// <summary>
        /// Returns to the root page when there is no connection. Otherwise it asks for confirmation
        /// and picks a path from the row's identifiers: a positive Id activates that contract. A
        /// positive ProductId either activates the current free-ride product or only reports when
        /// the next free ride starts. A row with neither does nothing after confirmation.
        /// </summary>
        public async Task ActivateTicket(DisplayedContract contract)
        {
            if (!_networkService.HasInternet())
            {
                await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE, Translations.GLOBAL_ERRORMODAL_NETWORKDISCONNECTED,
                    Translations.GLOBAL_ERRORMODAL_RETURN);
                await Application.Current.MainPage.Navigation.PopToRootAsync();
                
                return;
            }

            try
            {
                var activateTickets = await Application.Current.MainPage.DisplayAlert(contract.Name, Translations.ACTIVATETRAVELTICKETVIEWMODEL_ACTIVATEMESSAGE,
                    Translations.ACTIVATETRAVELTICKETVIEWMODEL_ACTIVATEOK, Translations.ACTIVATETRAVELTICKETVIEWMODEL_ACTIVATECANCEL);
                if (!activateTickets)
                {
                    return;
                }

                // Free-ride rows built by GetContracts carry Id -1, so they skip this branch and
                // are routed by ProductId below.
                if (contract.Id > 0)
                {
                    Device.BeginInvokeOnMainThread(() => _loadingPageService.ShowLoadingPage());

                    var activatedProduct = await _travelTicketService.ActivateAsync(
                        new ContractActivationRequest { ContractId = contract.Id }, CancellationTokenSource.Token);
                    
                    // Expiry notifications are scheduled only when at least 110 minutes of
                    // validity remain. For example, 120 minutes left qualifies and 100 does not.
                    // The delays are offsets from now. With 120 minutes left and a lead time of 30
                    // minutes, the warning fires after 90 minutes and the expiry notice after 120.
                    if (activatedProduct.ValidUntil - DateTimeOffset.UtcNow >= TimeSpan.FromMinutes(110))
                    {
                        // Each notification gets its own generated id, so the warning and the
                        // expiry notice do not share one.
                        var id = await _notificationService.GenerateId();
                        var willExpireNotification = new Notification(id,
                            Translations.NOTIFICATION_TICKET_WILL_EXPIRE_TITLE,
                            Translations.NOTIFICATION_TICKET_WILL_EXPIRE_MESSAGE, "",
                            activatedProduct.ValidUntil - DateTimeOffset.UtcNow -
                            _notificationInformation.BeforeExpirationNotification);
                        
                        // UtcNow is read again for each delay, so these offsets are measured
                        // slightly later than the 110-minute check.
                        var isExpiredNotification = new Notification(
                            await _notificationService.GenerateId(),
                            Translations.NOTIFICATION_TICKET_HAS_EXPIRED_TITLE,
                            Translations.NOTIFICATION_TICKET_HAS__EXPIRED_MESSAGE, "",
                            activatedProduct.ValidUntil - DateTimeOffset.UtcNow);
                        
                        _notificationService.SendNotification(willExpireNotification,
                            NotificationStatusChannel.WillExpire);
                        _notificationService.SendNotification(isExpiredNotification,
                            NotificationStatusChannel.Expired);
                    }

                    // The report page is pushed before the loading page is hidden.
                    await Application.Current.MainPage.Navigation.PushAsync(
                        new ActivateTravelTicketReportView(activatedProduct));
                    
                    Device.BeginInvokeOnMainThread(() => _loadingPageService.HideLoadingPage());
                }
                else if (contract.ProductId > 0
                ) //if the ticket has a defined product but is not linked to a contract then it is a free ride ticket
                {
                    // Null when no free-ride product is currently active. Only a row whose
                    // ProductId matches the active product is activated by product.
                    var activeFreeRideProduct = _contractsProvider.GetActiveFreeRideProduct();
                    if (activeFreeRideProduct != null && contract.ProductId == activeFreeRideProduct.Value)
                    {
                        Device.BeginInvokeOnMainThread(() => _loadingPageService.ShowLoadingPage());

                        var payload = new ProductActivationRequest
                        {
                            ProductId = contract.ProductId
                        };

                        var result = await _travelTicketService.ActivateAsync(payload, CancellationTokenSource.Token);

                        await Application.Current.MainPage.Navigation.PushAsync(
                            new ActivateTravelTicketReportView(result));

                        Device.BeginInvokeOnMainThread(() => _loadingPageService.HideLoadingPage());
                    }
                    else
                    {
                        // Only the free-ride time with the earliest StartDate is considered. If it
                        // belongs to this product, the user is only told when it becomes valid and
                        // nothing is activated.
                        var nextFreeRideTime = _contractsProvider.GetFreeRideTimes()
                            .OrderBy(ft => ft.StartDate).FirstOrDefault();

                        if (nextFreeRideTime != null && nextFreeRideTime.ProductId == contract.ProductId)
                        {
                            var productConfig = await _productConfigurationVersionProvider.GetAsync(CancellationToken.None);

                            // The loading page has not been shown on this path, so returning after
                            // the alert leaves nothing to hide.
                            if (productConfig == null)
                            {
                                await Device.InvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayAlert(
                                    Translations.GLOBAL_ERRORMODAL_TITLE,
                                    Translations.GLOBAL_ERRORMODAL_UNABLECONNECT,
                                    Translations.GLOBAL_ERRORMODAL_RETURN));
                                
                                return;
                            }

                            // The start time is converted to the device's local time zone for
                            // display.
                            await Device.InvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayAlert(
                                productConfig.GetProductName(contract.ProductId),
                                string.Format(Translations.TRAVELTICKET_VALIDFROM, TimeZoneInfo.ConvertTime(nextFreeRideTime.StartDate, TimeZoneInfo.Local)),
                                Translations.ACTIVATETRAVELTICKETVIEWMODEL_ACTIVATEOK));
                        }
                    }
                }
            }
            catch (NetworkInformationException)
            {
                // Network failures from the steps above show a generic connection error, go back
                // to the root page and hide the loading page that may have been shown.
                await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE,
                    Translations.GLOBAL_ERRORMODAL_UNABLECONNECT,
                    Translations.GLOBAL_ERRORMODAL_RETURN);
                await Application.Current.MainPage.Navigation.PopToRootAsync();
                
                Device.BeginInvokeOnMainThread(() => _loadingPageService.HideLoadingPage());
            }
            catch (Exception ex)
            {
                // Any other failure is reported to App Center Crashes and its raw message is shown
                // before returning to the root page.
                Crashes.TrackError(ex);
                await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE, ex.Message,
                    Translations.GLOBAL_ERRORMODAL_RETURN);
                await Application.Current.MainPage.Navigation.PopToRootAsync();
                
                Device.BeginInvokeOnMainThread(() => _loadingPageService.HideLoadingPage());
            }
        }


        /// <summary>
        /// Rebuilds Contracts in place: it clears the list, may add a free-ride row (Id -1), then
        /// adds one row per cached contract in a fixed sort order. Finally it queues the
        /// HasContracts notification.
        /// </summary>
        private void GetContracts()
        {
            // When the configuration is not loaded yet, this is null. The list is then only
            // cleared, since both the free-ride block and the contract loop require it.
            var configurationVersion = _productConfigurationVersionProvider.Get();
            Contracts.Clear();

            var contracts = _contractsProvider.Get();
            // A synthetic free-ride row is only considered once the product configuration is
            // loaded, and when no free e-ticket contract is New or Active and already started;
            // otherwise the real contract already covers it.
            if (configurationVersion != null && (contracts == null || !contracts.Any(c => configurationVersion.GetProductType(c.ProductId) == ProductOrderType.FreeETicket && (c.State == "New" || c.State == "Active") && c.StartDate.HasValue && c.StartDate.IsBefore(DateTimeOffset.Now))))
            {
                // When a free-ride product is active, a "New" row is offered unless an activation
                // of that product is still valid. Otherwise a row with empty State is offered for
                // the earliest free-ride time, provided its EndDate has not passed.
                var freeProductId = _contractsProvider.GetActiveFreeRideProduct();

                if (freeProductId != null)
                {
                    var alreadyActivated = false;
                    var activations = _activationsProvider.Get();
                    if (activations != null)
                    {
                        // An activation of the free product that is still valid hides the row. For
                        // example, one valid for another 10 minutes hides it, and the row returns
                        // on the first rebuild after it expires.
                        if (activations.Any(x =>
                            x.ProductId == freeProductId.Value &&
                            x.ValidUntil > DateTimeOffset.Now))
                        {
                            alreadyActivated = true;
                        }
                    }

                    if (!alreadyActivated)
                    {
                        Contracts.Add(new DisplayedContract
                        {
                            Id = -1,
                            Name = configurationVersion.GetProductName(freeProductId.Value),
                            State = "New",
                            ActivationEnabled = true,
                            PictureName = "LogoResident.png",
                            ProductId = freeProductId.Value
                        });
                    }
                }
                else
                {
                    // Only the entry with the earliest StartDate is checked. If that entry has
                    // already ended, no row is added here.
                    var nextFreeRideTime = _contractsProvider.GetFreeRideTimes().OrderBy(ft => ft.StartDate).FirstOrDefault();

                    if (nextFreeRideTime != null && nextFreeRideTime.EndDate > DateTimeOffset.UtcNow)
                    {
                        Contracts.Add(new DisplayedContract
                        {
                            Id = -1,
                            Name = configurationVersion.GetProductName(nextFreeRideTime.ProductId),
                            State = string.Empty,
                            ActivationEnabled = true,
                            PictureName = "LogoResident.png",
                            ProductId = nextFreeRideTime.ProductId
                        });
                    }
                }
            }

            // With no contract data the method returns here, before the HasContracts notification
            // at its end.
            if (contracts == null)
            {
                return;
            }

            // Contracts with a StartDate come first, ascending by that date. Next come those with
            // a StartActivationDate, then higher RemainingActivationCount first; a null count
            // sorts last in descending order. For example, a contract starting tomorrow precedes
            // an undated one, and among undated ones a count of 5 precedes 2.
            var contractInformations = contracts
                .ToList()
                .OrderBy(x => !x.StartDate.HasValue)
                .ThenBy(x => x.StartDate)
                .ThenBy(x => !x.StartActivationDate.HasValue)
                .ThenByDescending(x => x.RemainingActivationCount);

            if (configurationVersion != null)
            {
                foreach (var contract in contractInformations)
                {
                    var displayedContract = new DisplayedContract
                    {
                        Id = contract.Id,
                        ProductId = contract.ProductId,
                        Name = configurationVersion.GetProductName(contract.ProductId),
                        State = contract.State
                    };

                    // A StartDate and EndDate pair produces the "activatable on" range text.
                    // Failing that, a StartActivationDate produces the "activated at" text.
                    // Otherwise no date text is set. All dates are shown in local time.
                    if (contract.StartDate != null && contract.EndDate != null)
                    {
                        displayedContract.StartActivationDate = string.Format(Translations.ACTIVATETRAVELTICKETVIEWMODEL_ACTIVATABLEON,
                            TimeZoneInfo.ConvertTime(contract.StartDate.Value, TimeZoneInfo.Local),
                            TimeZoneInfo.ConvertTime(contract.EndDate.Value, TimeZoneInfo.Local));
                    }
                    else if (contract.StartActivationDate.HasValue)
                    {
                        displayedContract.StartActivationDate = string.Format(Translations.ACTIVATETRAVELTICKETVIEWMODEL_ACTIVATEDAT,
                            TimeZoneInfo.ConvertTime(contract.StartActivationDate.Value, TimeZoneInfo.Local));
                    }

                    if (contract.RemainingActivationCount != null)
                    {
                        // The plural text is used only above 1, so counts of 1 and 0 both take the
                        // singular form.
                        displayedContract.RemainingActivation = contract.RemainingActivationCount > 1
                            ? string.Format(Translations.ACTIVATETRAVELTICKETVIEWMODEL_REMAININGTRAVELS_PLURAL, contract.RemainingActivationCount)
                            : string.Format(Translations.ACTIVATETRAVELTICKETVIEWMODEL_REMAININGTRAVELS_SINGULAR, contract.RemainingActivationCount);
                    }

                    // The activations are fetched again for each contract. The result also picks
                    // the enabled or disabled ticket icon below.
                    displayedContract.ActivationEnabled = contract.IsContractValidationEnabled(_activationsProvider.Get(), configurationVersion);

                    if (!displayedContract.ActivationEnabled)
                    {
                        displayedContract.PictureName = "PictoTicketDisabled.png";
                    }
                    else
                    {
                        displayedContract.PictureName = "PictoTicket.png";
                    }

                    Contracts.Add(displayedContract);
                }
            }
            // HasContracts has no setter, so its change is raised by name on the main thread after
            // the list is rebuilt.
            Device.BeginInvokeOnMainThread(() => OnPropertyChanged("HasContracts"));

        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

    }
}
