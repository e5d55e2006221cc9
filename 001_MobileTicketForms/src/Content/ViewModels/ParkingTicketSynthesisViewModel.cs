/*
 * Backs the summary screen of an active parking ticket. It exposes time left, expiry and progress
 * of Activation and refreshes them once a second, and it offers a command to extend the parking.
 * Extending checks connectivity, shows the loading page and asks for an hourly extension offer;
 * when one arrives it pops the current modal page, restores brightness and opens the offer screen
 * for the same vehicle. Clean stops the timer and disposes Activation.
 */
using System;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MobileTicket.Forms.Content.Models;
using Xamarin.Forms;
using MobileTicket.Forms.Localisation;
using Microsoft.AppCenter.Crashes;
using MobileTicket.Forms.Content.Views.ParkingTickets;
using MobileTicket.Forms.Services;

namespace MobileTicket.Forms.Content.ViewModels
{
    public class ParkingTicketSynthesisViewModel : ETicketSynthesisBaseViewModel
    {
        private readonly ILoadingPageService _loadingPageService;
        private readonly IBrightnessService _brightnessService;
        private readonly INetworkService _networkService;
        private readonly IProvideParkingOffer _parkingOfferProvider;
        private readonly IParkingTicketService _parkingTicketService;
        private readonly Timer _timer;

        public ParkingProductActivatedModel Activation { get; set; }
        /// <summary>
        /// With no Activation both sides come from the clock, so the result is about zero rather
        /// than an error.
        /// </summary>
        public TimeSpan RemainingTime => (Activation?.ValidUntil ?? DateTimeOffset.Now) - DateTimeOffset.Now;
        public bool IsExpired => (Activation?.ValidUntil ?? DateTimeOffset.Now) < DateTimeOffset.Now;
        /// <summary>
        /// ExpiredSince and Progress dereference Activation, so it must be set before anything
        /// reads them, including handlers of the timer's change events.
        /// </summary>
        public TimeSpan ExpiredSince => DateTimeOffset.Now - Activation.ValidUntil;
        public double Progress => Activation.Progress;

        public ICommand ExtendParkingCommand { get; }

        public INavigation Navigation { get; internal set; }

        public ParkingTicketSynthesisViewModel(ILoadingPageService loadingPageService, IBrightnessService brightnessService, INetworkService networkService, IProvideParkingOffer parkingOfferProvider, IParkingTicketService parkingTicketService)
        {
            _loadingPageService = loadingPageService;
            _brightnessService = brightnessService;
            _networkService = networkService;
            _parkingOfferProvider = parkingOfferProvider;
            _parkingTicketService = parkingTicketService;

            ExtendParkingCommand = new Command(async () => await ExtendParking());
            // Fires first after one second and then every second on a thread-pool thread, so these
            // change events reach subscribers off the UI thread.
            _timer = new Timer(_ =>
            {
                OnPropertyChanged(nameof(Now));
                OnPropertyChanged(nameof(RemainingTime));
                OnPropertyChanged(nameof(Progress));
                OnPropertyChanged(nameof(IsExpired));
                OnPropertyChanged(nameof(ExpiredSince));
            }, null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
        }

        private async Task ExtendParking()
        {
            // Checked before the try, so with no connection the loading page is never shown and
            // the user is sent back to the root page.
            if (!_networkService.HasInternet())
            {
                await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE, Translations.GLOBAL_ERRORMODAL_NETWORKDISCONNECTED, Translations.GLOBAL_ERRORMODAL_RETURN);
                await Application.Current.MainPage.Navigation.PopToRootAsync();
                return;
            }

            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    _loadingPageService.ShowLoadingPage();
                });

                // A null offer ends the method with no navigation; the finally still hides the
                // loading page.
                var offer = await _parkingOfferProvider.ExtendParkingHourlyOffer(Activation.AssetUri, Activation.Vehicle.LicensePlate, CancellationToken.None);
                if (offer != null)
                {
                    // Pops the modal page without animation, then undoes the full brightness set
                    // by the ticket carousel before the buying flow starts.
                    await Application.Current.MainPage.Navigation.PopModalAsync(false);
                    _brightnessService.ResetBrightness();
                    _parkingTicketService.StartBuyingProcess();
                    await Application.Current.MainPage.Navigation.PushAsync(new SetParkingOfferView(Activation.Vehicle, offer), true);
                }
            }
            catch (NetworkInformationException)
            {
                // Connection failures get their own message and, unlike other errors below, are
                // not sent to crash reporting.
                await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE, Translations.GLOBAL_ERRORMODAL_UNABLECONNECT, Translations.GLOBAL_ERRORMODAL_RETURN);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE, Translations.PARKINGTICKETSYNTHESISVIEWMODEL_EXTENSIONFAIL, Translations.GLOBAL_ERRORMODAL_RETURN);
            }
            finally
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    _loadingPageService.HideLoadingPage();
                });
            }
        }

        public void Clean()
        {
            Activation?.Dispose();
            // Change(-1, -1) stops further callbacks before the timer is disposed.
            _timer?.Change(-1, -1);
            _timer?.Dispose();
        }

        public override void OnActivate()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _loadingPageService.HideLoadingPage();
            });
        }
    }
}
