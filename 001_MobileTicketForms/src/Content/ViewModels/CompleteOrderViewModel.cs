/*
 * Drives the order-completion screen: it loads the user's payment cards, works out the amount due
 * for the current order type, and on confirmation submits the matching payment transaction, then
 * navigates to a confirmation view. Loading starts from the constructor through OnInitialize and
 * runs again whenever a CreditCardCreated message arrives, so a newly registered card shows up in
 * CreditCards. Confirm branches on OrderType (travel items, parking hours or contract, bike rental
 * deposit), and each branch builds a request that SetCreditCard fills from SelectedCard.
 * TotalAmount and NeedCreditCard decide whether a card is required at all, and CanConfirmCommand
 * blocks overlapping confirmations.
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
using Microsoft.AppCenter.Crashes;
using MobileTicket.Forms.Annotations;
using MobileTicket.Forms.Configuration;
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Content.Views;
using MobileTicket.Forms.Content.Views.ParkingTickets;
using MobileTicket.Forms.Content.Views.TravelTickets;
using MobileTicket.Forms.Infrastructure.Cancellation;
using MobileTicket.Forms.Localisation;
using MobileTicket.Forms.Messages;
using MobileTicket.Forms.Services;
using Braverix.MTicket.Shared.Parking;
using Braverix.MTicket.Shared.Payment;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;

namespace MobileTicket.Forms.Content.ViewModels
{
    /// <summary>
    /// View model for the order-completion page; the one CancellationTokenSource is shared by every
    /// load and transaction call it makes.
    /// </summary>
    public class CompleteOrderViewModel : INotifyPropertyChanged, IHaveCancellationTokenSource
    {
        private readonly IPaymentService _paymentService;
        private readonly ILoadingPageService _loadingPageService;
        private readonly IProvideContracts _contractsProviderService;
        private readonly IParkingActivationsProvider _parkingActivationsProviderService;
        private readonly IAssetsService _assetsService;
        private readonly INotificationService _notificationService;
        private readonly IProvideNotificationInformation _notificationInformation;
        private readonly IErrorModalService _errorModalService;
        private readonly INetworkService _networkService;
        private readonly IParkingTicketService _parkingTicketService;
        private readonly IDisplayCustomAlertService _displayCustomAlertService;
        private readonly IProvideBikeRentalTicketActivations _bikeRentalTicketActivationsProvider;
        private readonly IBikeRentalService _bikeRentalService;

        /// <summary>
        /// Rebuilt from scratch on each DoLoad; its last entry is always a card made with the
        /// parameterless constructor.
        /// </summary>
        private ObservableCollection<DisplayedCard> _creditCards;
        private DisplayedCard _selectedCard;
        private ObservableCollection<ProductOrderItem> _orderItems;

        public ObservableCollection<ProductOrderItem> OrderItems
        {
            get => _orderItems;
            set
            {
                if (Equals(value, _orderItems))
                    return;
                _orderItems = value;
                OnPropertyChanged(nameof(OrderItems));
                // TotalAmount is derived from OrderItems for travel and contract orders, so
                // bindings are told it changed too.
                OnPropertyChanged(nameof(TotalAmount));
            }
        }

        /// <summary>
        /// Amount due, chosen by order type: the parking offer amount for ParkingHours (0 with no
        /// offer), the deposit for BikeRentalDeposit, otherwise the sum of the order lines.
        /// </summary>
        public decimal TotalAmount
        {
            get
            {
                if (OrderType == ProductOrderType.ParkingHours)
                {
                    return Convert.ToDecimal(ParkingOffer?.Amount ?? 0);
                }
                if (OrderType == ProductOrderType.BikeRentalDeposit)
                {
                    return BikeRentalDeposit;
                }

                // Each price is rounded to cents before multiplying, and each line total is
                // rounded again; for example 2.345 x 2 becomes 2.35 x 2 = 4.70, and with 1.10 x 1
                // the total is 5.80. Null OrderItems gives 0.
                return OrderItems?.Sum(x => Math.Round(Math.Round(x.Price, 2, MidpointRounding.AwayFromZero) * x.Quantity, 2, MidpointRounding.AwayFromZero)) ?? 0;
            }
        }

        /// <summary>
        /// A zero total, such as a free travel order, needs no card: Confirm skips the card check
        /// and DoLoad does not open card registration.
        /// </summary>
        public bool NeedCreditCard => TotalAmount > 0;

        private bool _displayMaximalDurationErrorMessage;

        public bool DisplayMaximalDurationErrorMessage
        {
            get => _displayMaximalDurationErrorMessage;
            set
            {
                if (value == _displayMaximalDurationErrorMessage)
                    return;
                _displayMaximalDurationErrorMessage = value;
                OnPropertyChanged(nameof(DisplayMaximalDurationErrorMessage));
            }
        }

        private bool _displayMinimalDurationErrorMessage;

        public bool DisplayMinimalDurationErrorMessage
        {
            get => _displayMinimalDurationErrorMessage;
            set
            {
                if (value == _displayMinimalDurationErrorMessage)
                    return;
                _displayMinimalDurationErrorMessage = value;
                OnPropertyChanged(nameof(DisplayMinimalDurationErrorMessage));
            }
        }

        public INavigation Navigation { get; internal set; }
        public ICommand ConfirmOrderCommand { get; set; }

        /// <summary>
        /// The same token is passed to DoLoad, CreateTransactionAsync and the bike rental refresh.
        /// </summary>
        public CancellationTokenSource CancellationTokenSource { get; } = new CancellationTokenSource();

        /// <summary>
        /// Confirm checks this flag itself, so taps that arrive while a confirmation is running
        /// return at once; it is set back to true only in the catch blocks.
        /// </summary>
        public bool CanConfirmCommand { get; private set; } = true;

        public CompleteOrderViewModel(
            IPaymentService paymentService,
            ILoadingPageService loadingPageService,
            IProvideContracts contractsProviderService,
            IParkingActivationsProvider parkingActivationsProviderService,
            IAssetsService assetsService,
            INotificationService notificationService,
            IProvideNotificationInformation notificationInformation,
            IErrorModalService errorModalService,
            INetworkService networkService,
            IParkingTicketService parkingTicketService,
            IDisplayCustomAlertService displayCustomAlertService,
            IProvideBikeRentalTicketActivations bikeRentalTicketActivationsProvider,
            IBikeRentalService bikeRentalService)
        {
            _paymentService = paymentService;
            _loadingPageService = loadingPageService;
            _contractsProviderService = contractsProviderService;
            _parkingActivationsProviderService = parkingActivationsProviderService;
            _assetsService = assetsService;
            _notificationService = notificationService;
            _notificationInformation = notificationInformation;
            _errorModalService = errorModalService;
            _networkService = networkService;
            _parkingTicketService = parkingTicketService;
            _displayCustomAlertService = displayCustomAlertService;
            _bikeRentalTicketActivationsProvider = bikeRentalTicketActivationsProvider;
            _bikeRentalService = bikeRentalService;

            // Confirm is awaited inside the command lambda, so its exceptions are handled by
            // Confirm's own catch blocks rather than escaping the command.
            ConfirmOrderCommand = new Command(async () => await Confirm(), () => CanConfirmCommand);

            // Reloads the card list with the shared token whenever a card is registered, which
            // brings the new card into CreditCards and selection.
            MessagingCenter.Subscribe<Application>(this, AppMessage.CreditCardCreated, async (_) => await DoLoad(CancellationTokenSource.Token));

            // OnInitialize is async void, so the constructor returns before the network check and
            // card load finish.
            OnInitialize();
        }

        /// <summary>
        /// Runs only when the garbage collector finalizes the instance, removing the
        /// CreditCardCreated subscription made in the constructor.
        /// </summary>
        ~CompleteOrderViewModel()
        {
            MessagingCenter.Unsubscribe<Application>(this, AppMessage.CreditCardCreated);
        }

        public ObservableCollection<DisplayedCard> CreditCards
        {
            get => _creditCards;
            set
            {
                if (Equals(value, _creditCards))
                    return;
                _creditCards = value;
                OnPropertyChanged(nameof(CreditCards));
            }
        }

        public DisplayedCard SelectedCard
        {
            get => _selectedCard;
            set
            {
                if (Equals(value, _selectedCard))
                    return;
                _selectedCard = value;
                OnPropertyChanged(nameof(SelectedCard));
            }
        }

        public ProductOrderType OrderType { get; set; }
        public VehicleModel Vehicle { get; set; }
        public Offer ParkingOffer { get; set; }
        /// <summary>
        /// End minus start of the offer; for example 14:00 to 15:30 gives 1 h 30 min, and no offer
        /// gives zero. It is sent as the parking transaction duration.
        /// </summary>
        public TimeSpan ParkingOfferDuration => ParkingOffer == null ? TimeSpan.Zero : ParkingOffer.EndParkingDate - ParkingOffer.StartParkingDate;
        public DateTimeOffset StartSettingOfferDate { get; set; }
        public decimal BikeRentalDeposit { get; set; }
        public decimal BikeRentalHour { get; set; }

        /// <summary>
        /// A selected card with Id 0 means the user picked the entry for adding a card: the
        /// registration page is pushed and the selection is cleared so that entry does not stay
        /// selected.
        /// </summary>
        public async Task CreateCardIfRequired()
        {
            if (SelectedCard != null && SelectedCard.Id == 0)
            {
                await AddPaymentMethod();
                SelectedCard = null;
            }
            else
                SelectedCard = SelectedCard;
        }

        /// <summary>
        /// Pushes the card registration page on the main page's navigation; once a card is created,
        /// the CreditCardCreated subscription reloads the list.
        /// </summary>
        public async Task AddPaymentMethod()
        {
            await Application.Current.MainPage.Navigation.PushAsync(new RegisterCreditCardView(), true);
        }

        /// <summary>
        /// Shows the loading page, checks connectivity, loads the cards, then hides the loading
        /// page. UI calls are marshalled with BeginInvokeOnMainThread.
        /// </summary>
        protected async void OnInitialize()
        {
            Device.BeginInvokeOnMainThread(() => _loadingPageService.ShowLoadingPage());

            // When offline, the loader is hidden first so the alert is visible, then the user is
            // sent back to the root page and nothing is loaded.
            if (!_networkService.HasInternet())
            {
                Device.BeginInvokeOnMainThread(() => _loadingPageService.HideLoadingPage());
                await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE, Translations.GLOBAL_ERRORMODAL_NETWORKDISCONNECTED, Translations.GLOBAL_ERRORMODAL_RETURN);
                await Application.Current.MainPage.Navigation.PopToRootAsync();
                return;
            }

            await DoLoad(CancellationTokenSource.Token);

            Device.BeginInvokeOnMainThread(() => _loadingPageService.HideLoadingPage());
        }

        /// <summary>
        /// Fills CreditCards and chooses SelectedCard. It repeats the network check because it is
        /// also called from the CreditCardCreated handler, not only from OnInitialize.
        /// </summary>
        public async Task DoLoad(CancellationToken cancellationToken)
        {
            if (!_networkService.HasInternet())
            {
                await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE, Translations.GLOBAL_ERRORMODAL_NETWORKDISCONNECTED, Translations.GLOBAL_ERRORMODAL_RETURN);
                await Application.Current.MainPage.Navigation.PopToRootAsync();
                return;
            }

            try
            {
                CreditCard[] creditCards = null;
                // The card fetch is run through HttpPolicy; creditCards is assigned inside the
                // delegate and read once it completes.
                await HttpPolicy.ExecuteAsync(async () =>
                {
                    creditCards = (await _paymentService.GetCreditCardsAsync(cancellationToken)).ToArray();
                });

                CreditCards = new ObservableCollection<DisplayedCard>();

                // A card flagged IsDefault becomes the selection; if several are flagged, the last
                // one wins.
                foreach (CreditCard card in creditCards)
                {
                    var c = new DisplayedCard(card.Id, card.Last4Digits, card.ExpiresAt);
                    CreditCards.Add(c);
                    if (card.IsDefault)
                        SelectedCard = c;
                }

                // A temporary card comes back as a pair: Key holds the unsaved card details that
                // SetCreditCard later sends, and Value is the entry to display. When Key is set,
                // the temporary card overrides any default selection.
                var temporaryCard = _paymentService.GetTemporaryCard();
                if (temporaryCard.Key != null)
                {
                    CreditCards.Add(temporaryCard.Value);
                    SelectedCard = temporaryCard.Value;
                }
                else if (SelectedCard == null && CreditCards.Count() == 1)
                    SelectedCard = CreditCards.First();

                // The entry for adding a card always goes last, after saved and temporary cards.
                CreditCards.Add(new DisplayedCard());

                // A count of 1 here means only the add-card entry exists, so when payment is due
                // the registration page opens straight away.
                if (CreditCards.Count == 1 && NeedCreditCard)
                    await AddPaymentMethod();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                _errorModalService.DisplayError(Translations.GLOBAL_ERRORMODAL_UNABLECONNECT, this);
                await Application.Current.MainPage.Navigation.PopAsync(true);
            }
        }

        /// <summary>
        /// Submits the order for the current OrderType. Only the catch blocks re-enable
        /// confirmation; after a successful order, or after a parking time-limit return,
        /// CanConfirmCommand stays false.
        /// </summary>
        public async Task Confirm()
        {
            if (!CanConfirmCommand)
            {
                return;
            }

            CanConfirmCommand = false;
            Device.BeginInvokeOnMainThread(() => _loadingPageService.ShowLoadingPage());

            try
            {
                // This ArgumentNullException is caught below to show the select-card prompt while
                // the user stays on the page. Any other ArgumentNullException raised in the try
                // block ends up in the same handler.
                if (NeedCreditCard && SelectedCard == null)
                {
                    throw new ArgumentNullException();
                }

                switch (OrderType)
                {
                    case ProductOrderType.Travel:

                        var transactionRequest = new TransactionRequest
                        {
                            Operations = OrderItems.Select(x => new TransactionRequest.TransactionOperation
                            {
                                ProductId = x.Id,
                                Quantity = x.Quantity
                            }).ToArray()
                        };

                        SetCreditCard(transactionRequest);

                        await _paymentService.CreateTransactionAsync(transactionRequest, CancellationTokenSource.Token);
                        MessagingCenter.Send(Application.Current, AppMessage.ContractCreated);

                        // With a single order line, the id of the contract just created is passed
                        // so the confirmation view can target it; with several lines it gets null.
                        long? specificContractId = null;

                        if (OrderItems.Count == 1)
                            specificContractId = _contractsProviderService.LastCreatedContractId;

                        await Application.Current.MainPage.Navigation.PushAsync(new ConfirmTicketOrderView(specificContractId), true);

                        // The page second from the top of Navigation's stack is removed so that
                        // going back from the confirmation view does not return to it.
                        var lastPage = Navigation.NavigationStack[Navigation.NavigationStack.Count - 2];

                        Navigation.RemovePage(lastPage);
                        break;
                    case ProductOrderType.ParkingHours:
                    case ProductOrderType.ParkingContract:
                        // Parking orders must pass two time limits before payment, each checked
                        // against the current time.
                        var parkingPayementStartDate = DateTimeOffset.Now;

                        // Time since the buying process started. It is null when no start date was
                        // recorded, and a null compared with >= is false, so that limit is then
                        // skipped.
                        var buyingDuration = _parkingTicketService.StartBuyingProcessDate == null
                            ? (TimeSpan?) null
                            : (parkingPayementStartDate - _parkingTicketService.StartBuyingProcessDate.GetValueOrDefault());

                        var maximumBuyingDuration = TimeSpan.FromMinutes(15);

                        // For example, a start at 10:00 and a confirmation at 10:16 is 16 minutes,
                        // at least 15, so the user is alerted and returned to the root page
                        // without paying. The finally block still runs after this return.
                        if (buyingDuration >= maximumBuyingDuration)
                        {
                            Device.BeginInvokeOnMainThread(() => _loadingPageService.HideLoadingPage());
                            await Application.Current.MainPage.DisplayAlert(
                                Translations.GLOBAL_ERRORMODAL_TITLE,
                                Translations.COMPLETEORDERVIEWMODEL_ORDERERRORPARKINGEXPIRED,
                                Translations.GLOBAL_ERRORMODAL_RETURN);
                            await Application.Current.MainPage.Navigation.PopToRootAsync(true);
                            return;
                        }


                        // Time since the offer was set; if StartSettingOfferDate was never
                        // assigned it is DateTimeOffset.MinValue, which makes this huge and fails
                        // the check.
                        var paymentDuration = (DateTimeOffset.Now - StartSettingOfferDate);
                        var maximumPaymentDuration = TimeSpan.FromMinutes(10);
                        // The 10-minute offer limit applies only to ParkingHours, not to
                        // ParkingContract.
                        if (OrderType == ProductOrderType.ParkingHours &&
                            paymentDuration >= maximumPaymentDuration)
                        {
                            Device.BeginInvokeOnMainThread(() => _loadingPageService.HideLoadingPage());
                            await Application.Current.MainPage.DisplayAlert(
                                Translations.GLOBAL_ERRORMODAL_TITLE,
                                Translations.COMPLETEORDERVIEWMODEL_ORDERERRORPARKINGEXPIRED,
                                Translations.GLOBAL_ERRORMODAL_RETURN);
                            await Application.Current.MainPage.Navigation.PopToRootAsync(true);
                            return;
                        }

                        // The zone is the AreaType of the first asset whose ExternalId equals the
                        // offer's AssetUri; with no match it is null and is sent and stored as
                        // null.
                        var zone = (await _assetsService.GetLatestAssetsVersion(CancellationToken.None)).Content
                            .FirstOrDefault(x => x.ExternalId == ParkingOffer.AssetUri)?.AreaType;

                        var parkingTransactionRequest = new ParkingTransactionRequest
                        {
                            Operation = new TransactionRequest.TransactionOperation { ProductId = ParkingOffer.Id, Quantity = 1 },
                            Amount = TotalAmount,
                            FlowbirdOfferPayload = ParkingOffer.FlowbirdOfferJson,
                            Duration = ParkingOfferDuration,
                            LicensePlate = Vehicle.LicensePlate,
                            Zone = zone
                        };

                        SetCreditCard(parkingTransactionRequest);

                        // The notifications and local ticket below are created only after this
                        // call returns without throwing.
                        await _paymentService.CreateTransactionAsync(parkingTransactionRequest, CancellationTokenSource.Token);

                        var parkingTicketNotificationId = await _notificationService.GenerateId();

                        // The span given is the time left until parking ends minus the lead time;
                        // for example, 60 minutes left with a 10-minute lead gives 50 minutes.
                        // DateTimeOffset subtraction compares instants, so UtcNow and the offer
                        // dates can mix offsets.
                        var willExpireNotification = new Notification(
                            parkingTicketNotificationId,
                            Translations.NOTIFICATION_TICKET_WILL_EXPIRE_TITLE,
                            Translations.NOTIFICATION_TICKET_WILL_EXPIRE_MESSAGE,
                            "",
                            ParkingOffer.EndParkingDate - DateTimeOffset.UtcNow - _notificationInformation.BeforeExpirationNotification);

                        // The second notification uses its own generated id and the full time
                        // remaining until EndParkingDate.
                        var expireNotification = new Notification(
                            await _notificationService.GenerateId(),
                            Translations.NOTIFICATION_TICKET_HAS_EXPIRED_TITLE,
                            Translations.NOTIFICATION_TICKET_HAS__EXPIRED_MESSAGE,
                            "",
                            ParkingOffer.EndParkingDate - DateTimeOffset.UtcNow);

                        // Both notification ids are stored on the ticket so they can be found
                        // later; only hourly parking is marked as extendable.
                        var parkingTicket = new ParkingTicketModel
                        {
                            VehicleName = Vehicle.Name,
                            VehicleLicensePlate = Vehicle.LicensePlate,
                            VehicleIsPmr = Vehicle.IsPmr,
                            AssetUri = ParkingOffer.AssetUri,
                            ParkingZone = zone,
                            EndValidity = ParkingOffer.EndParkingDate,
                            StartValidity = ParkingOffer.StartParkingDate,
                            CanExtend = OrderType == ProductOrderType.ParkingHours,
                            WillExpireNotificationId = willExpireNotification.Id,
                            ExpireNotificationId = expireNotification.Id
                        };

                        _parkingActivationsProviderService.AddParkingTicket(parkingTicket);
                        _notificationService.SendNotification(willExpireNotification, NotificationStatusChannel.WillExpire);
                        _notificationService.SendNotification(expireNotification, NotificationStatusChannel.Expired);

                        MessagingCenter.Send(Application.Current, AppMessage.ParkingTicketCreated);

                        await Application.Current.MainPage.Navigation.PushAsync(
                            new ConfirmParkingTicketOrderView(parkingTicket), true);

                        // As in the travel branch, the page second from the top of the stack is
                        // removed once the parking confirmation view has been pushed.
                        var lastParkingPage = Navigation.NavigationStack[Navigation.NavigationStack.Count - 2];

                        Navigation.RemovePage(lastParkingPage);
                        break;
                    case ProductOrderType.BikeRentalDeposit:
                        var bikeRentalTransactionRequest = new BikeRentalTransactionRequest();
                        // A card is forced here even if the deposit is zero, because SetCreditCard
                        // otherwise clears both card fields when NeedCreditCard is false.
                        SetCreditCard(bikeRentalTransactionRequest, true);
                        await _paymentService.CreateTransactionAsync(bikeRentalTransactionRequest, CancellationTokenSource.Token);
                        // Activations are refreshed before Get is called below, so the activation
                        // model is built from data fetched after the deposit transaction.
                        await _bikeRentalTicketActivationsProvider.RefreshAsync(CancellationTokenSource.Token, silently: false);
                        MessagingCenter.Send(Application.Current, AppMessage.BikeRentalTicketCreated);
                        // This page is popped before the carousel is pushed as a modal.
                        await Application.Current.MainPage.Navigation.PopAsync(true);

                        var productModel = _bikeRentalTicketActivationsProvider.Get();

                        var bikeRentalTicketActivation = new BikeRentalProductActivatedModel(productModel)
                        {
                            BikeRentsPendingCount = (await _bikeRentalService.GetBikes(CancellationToken.None)).Count(),
                            BikeRentsEstimateAmount = await _bikeRentalService.GetEstimateRentalAmount(CancellationToken.None)
                        };

                        // The new activation is passed both as the current item and as the only
                        // item in the carousel list.
                        await Application.Current.MainPage.Navigation.PushModalAsync(new ETicketsCarouselView(
                            bikeRentalTicketActivation,
                            new List<BikeRentalProductActivatedModel> {bikeRentalTicketActivation}));
                        break;
                    default:
                        // An unknown OrderType goes to the general handler below: it is tracked
                        // and shows the generic error, and the page is not popped because it is
                        // not a PaymentTransactionException.
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (CardDeclinedException e)
            {
                Device.BeginInvokeOnMainThread(() => _loadingPageService.HideLoadingPage());
                // A declined card shows the exception's own message and then leaves this page.
                await Application.Current.MainPage.DisplayAlert(Translations.COMPLETEORDERVIEWMODEL_ORDERERRORTITLE, e.Message, Translations.COMPLETEORDERVIEWMODEL_ORDERERRORBUTTON);
                await Application.Current.MainPage.Navigation.PopAsync(true);
                CanConfirmCommand = true;
            }
            catch (ArgumentNullException)
            {
                Device.BeginInvokeOnMainThread(() => _loadingPageService.HideLoadingPage());
                // The user stays on the page to pick a card and can confirm again.
                await Application.Current.MainPage.DisplayAlert(Translations.COMPLETEORDERVIEWMODEL_ORDERERRORTITLE, Translations.COMPLETEORDERVIEW_SELECT_CARD_TITLE, Translations.COMPLETEORDERVIEWMODEL_ORDERERRORBUTTON);
                CanConfirmCommand = true;
            }
            catch (BikeRentalTicketPendingException)
            {
                Device.BeginInvokeOnMainThread(() => _loadingPageService.HideLoadingPage());
                await Application.Current.MainPage.DisplayAlert(Translations.COMPLETEORDERVIEWMODEL_ORDERERRORTITLE, Translations.COMPLETEORDERVIEWMODEL_BIKERENTALTICKETPENDINGERROR, Translations.COMPLETEORDERVIEWMODEL_ORDERERRORBUTTON);
                await Application.Current.MainPage.Navigation.PopAsync(true);
                CanConfirmCommand = true;
            }
            catch (Exception e)
            {
                Device.BeginInvokeOnMainThread(() => _loadingPageService.HideLoadingPage());
                Crashes.TrackError(e);
                await Application.Current.MainPage.DisplayAlert(Translations.COMPLETEORDERVIEWMODEL_ORDERERRORTITLE, Translations.COMPLETEORDERVIEWMODEL_ORDERERRORMESSAGE, Translations.COMPLETEORDERVIEWMODEL_ORDERERRORBUTTON);
                // Only a payment transaction failure leaves the page; other errors keep the user
                // here with confirmation re-enabled.
                if (e is PaymentTransactionException)
                    await Application.Current.MainPage.Navigation.PopAsync(true);
                CanConfirmCommand = true;
            }
            finally
            {
                // Hiding the loader here covers the success path; every catch block also hides it
                // before awaiting its alert so the alert is not covered.
                Device.BeginInvokeOnMainThread(() => _loadingPageService.HideLoadingPage());
            }
        }

        /// <summary>
        /// Chooses how the request is paid. A card is used when payment is due or when the caller
        /// forces it; otherwise both fields are cleared. It reads SelectedCard directly, so it
        /// relies on a selection having been made.
        /// </summary>
        private void SetCreditCard(TransactionRequestBase transactionRequest, bool forceCreditCardUse = false)
        {

            if (NeedCreditCard | forceCreditCardUse)
            {
                // Id -1 marks the temporary card: no saved card id is sent, and its details come
                // from the Key of GetTemporaryCard.
                if (SelectedCard.Id == -1)
                {
                    transactionRequest.CreditCardId = default;
                    transactionRequest.UnsavedCreditCard = _paymentService.GetTemporaryCard().Key;
                }
                else
                {
                    // A saved card is sent by id alone, and any unsaved details are cleared so
                    // only one payment source is set.
                    transactionRequest.CreditCardId = SelectedCard.Id;
                    transactionRequest.UnsavedCreditCard = null;
                }
            }
            else
            {
                transactionRequest.CreditCardId = default;
                transactionRequest.UnsavedCreditCard = null;
            }
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Called with explicit names by the setters above, and with the caller's member name
            // when no name is passed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
