/*
 * Backs a bike-rental ticket screen built around one Activation. Remaining time, expiry state and
 * progress are computed from it on every read, and a one-second timer re-announces those values so
 * bindings fetch fresh ones. Three help commands open chapters of the bike rental help view in the
 * custom alert. The buy command fetches the product configuration, closes the current modal and
 * pushes an order page with the deposit and hourly prices. Clean disposes the activation and stops
 * the timer, and OnActivate hides the loading page.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Content.Views;
using MobileTicket.Forms.Content.Views.BikeRental;
using MobileTicket.Forms.ExtensionMethods;
using MobileTicket.Forms.Localisation;
using MobileTicket.Forms.Services;
using Xamarin.Forms;


namespace MobileTicket.Forms.Content.ViewModels.BikeRental
{
    public class BikeRentalTicketSynthesisViewModel : ETicketSynthesisBaseViewModel
    {
        private readonly ILoadingPageService _loadingPageService;
        private readonly IDisplayCustomAlertService _displayCustomAlertService;
        /// <summary>
        /// Ticks every second from construction until Clean stops it; its callback runs on a
        /// thread-pool thread.
        /// </summary>
        private readonly Timer _timer;

        public BikeRentalProductActivatedModel Activation { get; set; }

        /// <summary>
        /// With ValidUntil at 10:30 and the clock at 10:12, this gives 18 minutes; after expiry it
        /// goes negative.
        /// </summary>
        public TimeSpan RemainingTime => (Activation?.ValidUntil ?? DateTimeOffset.Now) - DateTimeOffset.Now;

        /// <summary>
        /// Compares against the clock at read time, e.g. ValidUntil 10:30 read at 10:31 gives true.
        /// </summary>
        public bool IsExpired => (Activation?.ValidUntil ?? DateTimeOffset.Now) < DateTimeOffset.Now;

        /// <summary>
        /// Positive once expired, e.g. one minute at 10:31 for ValidUntil 10:30; it dereferences
        /// Activation directly, so Activation must be set when this is read.
        /// </summary>
        public TimeSpan ExpiredSince => DateTimeOffset.Now - Activation.ValidUntil;

        public ICommand DisplayTicket { get; }
        public ICommand TakingBikeHelpCommand { get; }
        public ICommand UsePadlockHelpCommand { get; }
        public ICommand ReturnBikeHelpCommand { get; }
        public ICommand BuyNewTicketCommand { get; }

        public Xamarin.Forms.INavigation Navigation { get; internal set; }

        public BikeRentalTicketSynthesisViewModel(
            ILoadingPageService loadingPageService,
            IDisplayCustomAlertService displayCustomAlertService,
            IProvideProductConfigurationVersion productConfigurationVersionProvider)
        {
            _loadingPageService = loadingPageService;
            _displayCustomAlertService = displayCustomAlertService;

            // Each help command opens the same help view at a different chapter.
            TakingBikeHelpCommand = new Command(() =>
            {
                displayCustomAlertService.ShowCustomerAlert(new BikeRentalHelpView(BikeRentalHelpView.BikeHelpChapter.TakingABike));
            });
            UsePadlockHelpCommand = new Command(() =>
            {
                displayCustomAlertService.ShowCustomerAlert(new BikeRentalHelpView(BikeRentalHelpView.BikeHelpChapter.UsingPadlock));
            });
            ReturnBikeHelpCommand = new Command(() =>
            {
                displayCustomAlertService.ShowCustomerAlert(new BikeRentalHelpView(BikeRentalHelpView.BikeHelpChapter.ReturningBike));
            });

            // Uses the first hourly item and the first deposit item; a null configuration shows
            // the same connection error as a missing item.
            BuyNewTicketCommand = new Command(async () =>
            {
                var cfg = await productConfigurationVersionProvider.GetAsync(CancellationToken.None);

                if (cfg != null)
                {
                    // FirstOrDefault may yield null, in which case an error is shown and the
                    // modal stays open.
                    var productHour = cfg.ToProductOrderItems(ProductOrderType.BikeRentalHour).FirstOrDefault();
                    var productDeposit = cfg.ToProductOrderItems(ProductOrderType.BikeRentalDeposit).FirstOrDefault();

                    if (productHour == null || productDeposit == null)
                    {
                        await Device.InvokeOnMainThreadAsync(() => Xamarin.Forms.Application.Current.MainPage
                            .DisplayAlert(
                                Translations.GLOBAL_ERRORMODAL_TITLE,
                                Translations.GLOBAL_ERRORMODAL_UNABLECONNECT,
                                Translations.GLOBAL_ERRORMODAL_RETURN));
                        return;
                    }

                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();
                    
                    // The current modal is closed first, then the order page is pushed with the
                    // deposit price before the hourly price.
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new CompleteOrderView(productDeposit.Price, productHour.Price));
                }
                else
                {
                    await Device.InvokeOnMainThreadAsync(() => Xamarin.Forms.Application.Current.MainPage
                        .DisplayAlert(
                            Translations.GLOBAL_ERRORMODAL_TITLE,
                            Translations.GLOBAL_ERRORMODAL_UNABLECONNECT,
                            Translations.GLOBAL_ERRORMODAL_RETURN));
                }
            });

            // The values are computed on read, so these notifications are what make them refresh;
            // the first tick comes one second after construction.
            _timer = new Timer(_ =>
            {
                OnPropertyChanged(nameof(Now));
                OnPropertyChanged(nameof(RemainingTime));
                OnPropertyChanged(nameof(Progress));
                OnPropertyChanged(nameof(IsExpired));
                OnPropertyChanged(nameof(ExpiredSince));
            }, null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
        }

        /// <summary>
        /// Read directly from Activation, which must be set.
        /// </summary>
        public double Progress => Activation.Progress;

        /// <summary>
        /// Works when Activation is null. Change with Infinite halts further ticks before the timer
        /// is disposed.
        /// </summary>
        public void Clean()
        {
            Activation?.Dispose();
            if (_timer != null)
            {
                _timer.Change(Timeout.Infinite, Timeout.Infinite);
                _timer.Dispose();
            }
        }

        /// <summary>
        /// Hides the loading page on the main thread when this item is activated.
        /// </summary>
        public override void OnActivate()
        {
            Device.BeginInvokeOnMainThread(() => _loadingPageService.HideLoadingPage());
        }
    }
}
