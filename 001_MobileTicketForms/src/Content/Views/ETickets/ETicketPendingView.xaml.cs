/*
 * Shows the user's activated tickets in a modal page and keeps an anti-fraud logo spinning while
 * the page is visible. The constructor wraps each travel, parking or bike-rental activation in a
 * synthesis view model taken from the service locator, and marks the one matching the tapped item
 * as active before binding and initializing. OnAppearing starts the rotation loop and activates
 * every synthesis, and OnDisappearing cancels the loop. Closing pops the modal and then resets
 * screen brightness.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommonServiceLocator;
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Content.ViewModels;
using MobileTicket.Forms.Content.ViewModels.BikeRental;
using MobileTicket.Forms.Content.ViewModels.ETickets;
using MobileTicket.Forms.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Content.Views.ETickets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ETicketPendingView : ContentPage
    {
        private readonly ETicketsPendingViewModel _vm;
        /// <summary>
        /// Null while the page is hidden, which tells OnAppearing to start a fresh rotation loop.
        /// </summary>
        public CancellationTokenSource CancellationTokenSourceAnimation;

        public ETicketPendingView(ProductActivatedModel activatedItem, System.Collections.Generic.IEnumerable<ProductActivatedModel> activatedItems)
        {
            _vm = ServiceLocator.Current.GetInstance<ETicketsPendingViewModel>();

            // Newest activation comes first. Activations of any other model type are skipped, and
            // ActiveItem stays unset if no entry equals activatedItem.
            foreach (var activated in activatedItems.OrderByDescending(x => x.ActivatedAt))
            {
                if (activated is TravelProductActivatedModel travel)
                {
                    var synthesis = ServiceLocator.Current.GetInstance<TravelTicketSynthesisViewModel>();
                    synthesis.Activation = travel;
                    _vm.ProductsActivated.Add(synthesis);
                    if (activated == activatedItem)
                    {
                        _vm.ActiveItem = synthesis;
                    }
                }
                else if (activated is ParkingProductActivatedModel parking)
                {
                    var synthesis = ServiceLocator.Current.GetInstance<ParkingTicketSynthesisViewModel>();
                    // The parking and bike-rental syntheses receive this page's Navigation, but
                    // the travel synthesis does not.
                    synthesis.Navigation = Navigation;
                    synthesis.Activation = parking;
                    _vm.ProductsActivated.Add(synthesis);
                    if (activated == activatedItem)
                    {
                        _vm.ActiveItem = synthesis;
                    }
                }
                else if (activated is BikeRentalProductActivatedModel bikeRental)
                {
                    var synthesis = ServiceLocator.Current.GetInstance<BikeRentalTicketSynthesisViewModel>();
                    synthesis.Navigation = Navigation;
                    synthesis.Activation = bikeRental;
                    _vm.ProductsActivated.Add(synthesis);
                    if (activated == activatedItem)
                    {
                        _vm.ActiveItem = synthesis;
                    }
                }
            }

            // The binding context is assigned before InitializeComponent, so the XAML bindings see
            // the already filled collection.
            BindingContext = _vm;

            InitializeComponent();

            _vm.OnInitialize();
        }

        protected override void OnAppearing()
        {
            // A new loop starts only when none is running. A source that was already cancelled,
            // for example by CloseAndReset, is disposed and replaced.
            if (CancellationTokenSourceAnimation == null ||
                CancellationTokenSourceAnimation.IsCancellationRequested)
            {
                CancellationTokenSourceAnimation?.Cancel();
                CancellationTokenSourceAnimation?.Dispose();
                CancellationTokenSourceAnimation = new CancellationTokenSource();
                RotateImage(CancellationTokenSourceAnimation.Token);
            }
            base.OnAppearing();

            // OnActivate runs on every synthesis each time the page appears, not only the first
            // time.
            foreach (var product in _vm.ProductsActivated)
            {
                product.OnActivate();
            }
        }

        protected override void OnDisappearing()
        {
            CancellationTokenSourceAnimation?.Cancel();
            CancellationTokenSourceAnimation?.Dispose();
            CancellationTokenSourceAnimation = null;
            base.OnDisappearing();
        }


        private void CloseButton_Clicked(object sender, EventArgs e)
        {
            CloseAndReset();
        }

        private async void CloseAndReset()
        {
            // The loop stops before the pop is awaited. Disposing the source is left to
            // OnDisappearing, and brightness is reset only after the modal is gone.
            CancellationTokenSourceAnimation?.Cancel();
            await Application.Current.MainPage.Navigation.PopModalAsync();
            ServiceLocator.Current.GetInstance<IBrightnessService>().ResetBrightness();
        }

        protected override bool OnBackButtonPressed()
        {
            CloseAndReset();
            // Returning true suppresses the default back navigation, because CloseAndReset
            // performs the pop itself.
            return true;
        }

        private void RotateImage(CancellationToken token)
        {
            Task.Run(async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    // The turn is split into six steps of 60 degrees, each animated over 500 ms.
                    // At i=1 RotationY is reset to 0 and the logo turns to 60, and at i=6 it
                    // reaches 360. One full turn takes about 3 seconds and then repeats.
                    for (int i = 1; i < 7; i++)
                    {
                        if (token.IsCancellationRequested) break;
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            if (i == 1)
                                LogoAntiFraude.RotationY = 0;
                            LogoAntiFraude.RotateYTo(i * (360 / 6), 500, Easing.Linear);
                        });
                        // ContinueWith absorbs the cancellation of the delay, so the loop ends
                        // through the token checks rather than by faulting the task.
                        await Task.Delay(500, token).ContinueWith((tsk) => tsk.Exception == null);
                    }
                }
            }, token);
        }
    }
}
