/*
 * Holds the activated tickets and the one currently shown. On initialization it sets screen
 * brightness and decides when to dismiss the loading page: for a travel ticket it waits until that
 * ticket reports a measured height above zero, and for any other item it hides the page straight
 * away.
 */
using System.Collections.Generic;
using System.Threading;
using Xamarin.Forms;
using MobileTicket.Forms.Infrastructure.Cancellation;
using MobileTicket.Forms.Services;

namespace MobileTicket.Forms.Content.ViewModels
{
    public class ETicketsCarouselViewModel : IHaveCancellationTokenSource
    {
        private readonly IBrightnessService _brightnessService;
        private readonly ILoadingPageService _loadingPageService;

        public List<ETicketSynthesisBaseViewModel> ProductsActivated { get; set; } = new List<ETicketSynthesisBaseViewModel>();
        public ETicketSynthesisBaseViewModel ActiveItem { get; set; }

        public CancellationTokenSource CancellationTokenSource { get; } = new CancellationTokenSource();

        public ETicketsCarouselViewModel(IBrightnessService brightnessService, ILoadingPageService loadingPageService)
        {
            _brightnessService = brightnessService;
            _loadingPageService = loadingPageService;
        }

        public void OnInitialize()
        {
            // Sets brightness to 1; the parking view model resets it before leaving for the offer
            // page.
            _brightnessService.SetBrightness(1);

            if (ActiveItem is TravelTicketSynthesisViewModel travelViewModel)
            {
                // Each call adds another handler, and it hides the loading page on every change of
                // Height to a value above zero, not only the first.
                travelViewModel.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(TravelTicketSynthesisViewModel.Height) && ((TravelTicketSynthesisViewModel) sender).Height > 0)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            _loadingPageService.HideLoadingPage();
                        });
                    }
                };
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    _loadingPageService.HideLoadingPage();
                });
            }
        }
    }
}
