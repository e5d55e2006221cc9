/*
 * Holds the activated tickets and the one currently in front, and prepares the screen when it
 * opens. OnInitialize raises the screen brightness and hides the loading page. For a travel
 * ticket, the page waits until that ticket reports a positive Height; for any other item it is
 * hidden at once.
 */
using MobileTicket.Forms.Infrastructure.Cancellation;
using MobileTicket.Forms.Services;
using System.Collections.Generic;
using System.Threading;
using Xamarin.Forms;

namespace MobileTicket.Forms.Content.ViewModels.ETickets
{
    public class ETicketsPendingViewModel : IHaveCancellationTokenSource
    {
        private readonly IBrightnessService _brightnessService;
        private readonly ILoadingPageService _loadingPageService;

        /// <summary>
        /// Starts empty rather than null, so it can be read before it is filled.
        /// </summary>
        public List<ETicketSynthesisBaseViewModel> ProductsActivated { get; set; } = new List<ETicketSynthesisBaseViewModel>();
        public ETicketSynthesisBaseViewModel ActiveItem { get; set; }

        public CancellationTokenSource CancellationTokenSource { get; } = new CancellationTokenSource();

        public ETicketsPendingViewModel(IBrightnessService brightnessService, ILoadingPageService loadingPageService)
        {
            _brightnessService = brightnessService;
            _loadingPageService = loadingPageService;
        }

        public void OnInitialize()
        {
            _brightnessService.SetBrightness(1f);

            if (ActiveItem is TravelTicketSynthesisViewModel trainSynthesis)
            {
                // Waits for a Height change with a value above zero; a zero Height, or a change to
                // any other property, keeps the loading page up.
                trainSynthesis.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(TravelTicketSynthesisViewModel.Height)
                        && ((TravelTicketSynthesisViewModel)sender).Height > 0)
                    {
                        Device.BeginInvokeOnMainThread(() => _loadingPageService.HideLoadingPage());
                    }
                };
            }
            else
            {
                Device.BeginInvokeOnMainThread(() => _loadingPageService.HideLoadingPage());
            }
        }
    }
}
