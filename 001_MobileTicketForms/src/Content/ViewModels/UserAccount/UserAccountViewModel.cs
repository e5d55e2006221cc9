/*
 * Backs the account menu, where each command opens either a page or an external target. The
 * navigation commands create a new page each time they run and push it onto the navigation stack
 * of the application's main page. The contact command builds a mail draft whose body begins with
 * the user id, platform, OS version and app version.
 */
using System;
using System.Windows.Input;
using MobileTicket.Forms.Configuration;
using MobileTicket.Forms.Content.Views.ParkingTickets;
using MobileTicket.Forms.Content.Views.UserAccount;
using MobileTicket.Forms.Content.Views.UserAccount.ResidentRequest;
using MobileTicket.Forms.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MobileTicket.Forms.Content.ViewModels.UserAccount
{
    public class UserAccountViewModel
    {
        private readonly IAccountService _accountService;
        private readonly INetworkService _networkService;
        private readonly ILoadingPageService _loadingPageService;
        private readonly IProvideVersionNumber _versionNumberProvider;
        private readonly IProvideDeviceInformation _deviceInformationProvider;

        /// <summary>
        /// Created in the property initializer, so it needs none of the injected services; it opens
        /// a fixed web address through the system launcher.
        /// </summary>
        public ICommand GoToConditionsCommand { get; } =
            new Command(async () =>
                await Launcher.OpenAsync(new Uri("http://legal.transit.example/")));


        public ICommand GoToHistoryCommand { get; }

        public ICommand GoToPaymentModesCommand { get; }

        public ICommand GoToVehicleListCommand { get; }

        public ICommand GoToLinkEmailCommand { get; }
        public ICommand GoToResidentRequestCommand { get; }


        public ICommand GoToContactUsCommand { get; }

        public INavigation Navigation { get; internal set; }

        public UserAccountViewModel(IAccountService accountService, INetworkService networkService,
            ILoadingPageService loadingPageService, IProvideVersionNumber versionNumberProvider,
            IProvideDeviceInformation deviceInformationProvider)
        {
            _accountService = accountService;
            _networkService = networkService;
            _loadingPageService = loadingPageService;
            _versionNumberProvider = versionNumberProvider;
            _deviceInformationProvider = deviceInformationProvider;
            // Fetches the user id from the account service each time the command runs. It then
            // opens a mail draft to the contact address with a fixed subject. The body frames the
            // id, the platform and OS version, and the app version between star lines, followed by
            // a greeting.
            GoToContactUsCommand = new Command(async () =>
            {
                string userId = await _accountService.GetUserIdAsync(System.Threading.CancellationToken.None);
                string infos = "Numero M'Ticket : " + userId
                               + "\nOS : " + _deviceInformationProvider.Platform + " " + deviceInformationProvider.OsVersion
                               + "\nApp. Version : " + _versionNumberProvider.Get();

                await Launcher.OpenAsync(new Uri(
                    "mailto:contact@transit.example?subject=[M'Ticket]"
                    + "&body=*****************************************\n" + infos + "\n*****************************************\r\n\r\nBonjour,\n"));
            });

            // PushAsync goes through Application.Current.MainPage, so the main page has to support
            // stack navigation, such as a NavigationPage, for these commands to open anything.
            GoToHistoryCommand = new Command(
                async () =>
                {
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(
                        new UserAccountHistoryView());
                });

            GoToPaymentModesCommand = new Command(
                async () =>
                {
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(
                        new UserPaymentMethodsView());
                });

            GoToVehicleListCommand = new Command(
                async () =>
                {
                    // The vehicle list page is built with null and false as its two arguments.
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new VehicleListView(null, false));
                });

            GoToLinkEmailCommand = new Command(async () =>
            {
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new UserAccountDataView(false));
            });

            GoToResidentRequestCommand = new Command(async () =>
            {
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new ResidentRequestView());
            });
        }
    }
}
