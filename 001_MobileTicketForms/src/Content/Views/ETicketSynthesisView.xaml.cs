/*
 * Shows the ticket summary page for travel, parking or bike rental, depending on which view model
 * is bound. On appearing it clears the product layouts that belong to the other ticket kinds and,
 * for travel tickets, adds a barcode and starts a looping logo rotation. The rotation shares one
 * cancellation source that is cancelled when the page disappears or is closed. Closing pops the
 * modal and then resets screen brightness. After a bike rental page disappears, it may show a
 * review prompt.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MobileTicket.Forms.Content.ViewModels;
using MobileTicket.Forms.Content.ViewModels.BikeRental;
using MobileTicket.Forms.Content.Views.RequestReview;
using MobileTicket.Forms.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CommonServiceLocator;

namespace MobileTicket.Forms.Content.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ETicketSynthesisView : ContentPage
    {
        /// <summary>
        /// One source is shared by OnAppearing, OnDisappearing and CloseAndReset, so cancelling it
        /// from any of them stops the running rotation loop.
        /// </summary>
        public CancellationTokenSource CancellationTokenSourceAnimation;
        private readonly IRequestReviewService _requestReviewService;
        private readonly IDisplayCustomAlertService _displayCustomAlertService;

        public ETicketSynthesisView()
        {
            InitializeComponent();

            var osVersion = ServiceLocator.Current.GetInstance<IProvideOsVersion>();
            // Material visuals are applied everywhere except on Android when the version parses as
            // an integer below 23. An Android version string that does not parse still gets
            // Material.
            if (Device.RuntimePlatform != Device.Android || !int.TryParse(osVersion.GetOsVersion(), out var version) || version >= 23)
            {
                TravelProgressBar.Visual = new VisualMarker.MaterialVisual();
                ParkingProgressBar.Visual = new VisualMarker.MaterialVisual();
            }

            _requestReviewService = ServiceLocator.Current.GetService<IRequestReviewService>();
            _displayCustomAlertService = ServiceLocator.Current.GetService<IDisplayCustomAlertService>();
        }

        protected override void OnAppearing()
        {
            if (BindingContext is TravelTicketSynthesisViewModel)
            {
                ParkingProductLayout.Children.Clear();
                BikeProductLayout.Children.Clear();
                // The page can appear more than once, so a barcode is added at column 1, row 2
                // only when none is present yet.
                if (TravelProductLayout.Children.FirstOrDefault(X => X is BarCode) == null)
                {
                    TravelProductLayout.Children.Add(new BarCode(), 1, 2);
                }

                // The animation restarts only when it has never run or was cancelled, for example
                // by OnDisappearing. This keeps a second loop from running when the page appears
                // again while the first is still live.
                if (CancellationTokenSourceAnimation is null ||
                    CancellationTokenSourceAnimation.IsCancellationRequested)
                {
                    CancellationTokenSourceAnimation?.Cancel();
                    CancellationTokenSourceAnimation = new CancellationTokenSource();

                    RotateImage(CancellationTokenSourceAnimation.Token);
                }
            }
            else if (BindingContext is ParkingTicketSynthesisViewModel)
            {
                TravelProductLayout.Children.Clear();
                BikeProductLayout.Children.Clear();
            }
            else if (BindingContext is BikeRentalTicketSynthesisViewModel)
            {
                TravelProductLayout.Children.Clear();
                ParkingProductLayout.Children.Clear();
            }

            // OnActivate runs after the base handler, and only for view models derived from
            // ETicketSynthesisBaseViewModel.
            base.OnAppearing();
            (BindingContext as ETicketSynthesisBaseViewModel)?.OnActivate();
        }

        protected override void OnDisappearing()
        {
            CancellationTokenSourceAnimation?.Cancel();

            if (BindingContext is BikeRentalTicketSynthesisViewModel)
            {
                // The review check runs on a background task that is not awaited, so the page
                // finishes disappearing at once. The alert itself is marshalled back to the main
                // thread.
                Task.Run(async () =>
                {
                    if (await _requestReviewService.ShouldDisplayRequestReview())
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            _displayCustomAlertService.ShowCustomerAlert(new RequestReviewView());
                        });
                    }
                });
            }

            base.OnDisappearing();
        }

        private void CloseButton_Clicked(object sender, EventArgs e)
        {
            CloseAndReset();
        }

        private async void CloseAndReset()
        {
            CancellationTokenSourceAnimation?.Cancel();
            // Brightness is reset only after the modal pop has completed.
            await Application.Current.MainPage.Navigation.PopModalAsync(true);

            var brightnessService = ServiceLocator.Current.GetInstance<IBrightnessService>();
            brightnessService.ResetBrightness();
        }

        protected override bool OnBackButtonPressed()
        {
            CloseAndReset();
            // Returning true suppresses the platform's default back handling, because
            // CloseAndReset does the navigation itself.
            return true;
        }

        private void RotateImage(CancellationToken token)
        {
            Task.Run(async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    // The loop targets i*60 degrees for i = 1 to 6, so 60, 120 and so on up to
                    // 360, at 500 ms each. That gives one full turn every 3 seconds.
                    for (int i = 1; i < 7; i++)
                    {
                        if (token.IsCancellationRequested)
                            break;

                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            // Resetting to 0 at the start of each turn is invisible, because 360
                            // degrees looks the same as 0. Without it, the next targets of 60, 120
                            // and so on would spin the logo backwards.
                            if (i == 1)
                            {
                                LogoAntiFraude.RotationY = 0;
                            }

                            LogoAntiFraude.RotateYTo(i * 60, 500, Easing.Linear);
                        });

                        // Cancelling the token also cuts this delay short, so the loop ends within
                        // one step.
                        await Task.Delay(500, token);
                    }
                }
            }, token);
        }
    }
}
