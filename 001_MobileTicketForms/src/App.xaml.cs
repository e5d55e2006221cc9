/*
 * Boots the app: the constructor builds the dependency container, wipes stored data on first
 * launch, sets the Stripe key, loads XAML resources and shows the home map page inside a
 * navigation page. Most later steps resolve services through the global service locator, so the
 * container has to exist before anything else. On start the app also starts App Center analytics
 * and crash reporting and configures the ciphered file service. On start and on every resume it
 * checks for updates and refreshes the cached providers in the background.
 */
using CommonServiceLocator;
using MobileTicket.Forms.Configuration;
using MobileTicket.Forms.Content.Views.Home;
using MobileTicket.Forms.Services;
using MobileTicket.Forms.Services.Transport;
using Plugin.LocalNotification;
using Sharpnado.Shades;
using Stripe;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class App : Xamarin.Forms.Application
	{
		public App (AppSetup setup)
		{
            // Must run first, because SetupStripe, OnStart and RefreshProviders all resolve
            // services from the locator this call installs.
            setup.InitializeContainer();
            // This async void method is not awaited, so the constructor carries on once the method
            // reaches its first await, and the wipe may finish after the page is shown.
            CleanFilesIfIsFirstUse();
            SetupStripe();
			// Loads the XAML resources that the color lookup below reads.
			InitializeComponent();
            Initializer.Initialize(false);

            NotificationCenter.Current.NotificationTapped += Current_NotificationTapped;
            
            // The key must exist, since unboxing a missing (null) value into Color throws.
            Xamarin.Forms.Application.Current.Resources.TryGetValue("VioletBraverix", out object violetBraverix);
            MainPage = new NavigationPage(new HomePageMapView())
            {
                BarBackgroundColor = (Color)violetBraverix,
                BarTextColor = Color.White
            };
        }

        private void Current_NotificationTapped(NotificationEventArgs e)
        {
        }

        private async void CleanFilesIfIsFirstUse()
        {
            var isFirstOpening = await SecureStorage.GetAsync("APP:ALREADY_STARTED");
            // A missing flag, or any value that parses as false, counts as a first launch; a
            // non-boolean string makes Convert.ToBoolean throw.
            if (string.IsNullOrWhiteSpace(isFirstOpening) || ! Convert.ToBoolean(isFirstOpening))
            {
                SecureStorage.RemoveAll();
                FilePaths.ClearFiles();

                // The flag is written last, so a launch that stops before this point wipes the
                // data again next time.
                await SecureStorage.SetAsync("APP:ALREADY_STARTED", true.ToString());
            }
        }

        private void SetupStripe()
        {
            var publicKeyResolver = ServiceLocator.Current.GetInstance<IProvideStripePublicKey>();
            StripeConfiguration.ApiKey = publicKeyResolver.PublicKey;
        }

        protected override void OnStart()
        {
            Microsoft.AppCenter.AppCenter.Start("android=" +
                  "<appcenter-android-app-secret>;" +
                  "ios=" +
                  "<appcenter-ios-app-secret>;",
                  typeof(Microsoft.AppCenter.Analytics.Analytics),
                  typeof(Microsoft.AppCenter.Crashes.Crashes));

            SetupCypheredFiles();
            CheckAppVersion();
            RefreshProviders();
            base.OnStart();
        }

        protected override void OnResume()
        {
            CheckAppVersion();
            RefreshProviders();
            base.OnResume();
        }

        void RefreshProviders()
        {
            // Each refresh is started but not awaited, so the providers refresh concurrently and
            // this method returns at once.
            Task.Run(() => 
            {
                ServiceLocator.Current.GetInstance<IProvideProductConfigurationVersion>().RefreshAsync(false, default, false);
                ServiceLocator.Current.GetInstance<IProvideActivations>().RefreshAsync(false, default, false);
                ServiceLocator.Current.GetInstance<IProvideContracts>().RefreshAsync(false, default, false);
                ServiceLocator.Current.GetInstance<ICustomerProfileService>().RefreshAsync(false, default);
                ServiceLocator.Current.GetInstance<IProvideVehicles>().RefreshAsync(false, default, false);
                ServiceLocator.Current.GetInstance<IParkingActivationsProvider>().RefreshAsync(false, default, false);
                ServiceLocator.Current.GetInstance<ITransportStationProvider>().RefreshAsync(false, default, false);
            });
        }

        void SetupCypheredFiles()
        {
            var service = ServiceLocator.Current.GetInstance<ICypherFileService>();
            service.Configure();
        }

        private void CheckAppVersion()
        {
            ServiceLocator.Current.GetInstance<IProvideAppVersionUpdateStatus>().CheckForUpdates(default);
        }
    }    
}
