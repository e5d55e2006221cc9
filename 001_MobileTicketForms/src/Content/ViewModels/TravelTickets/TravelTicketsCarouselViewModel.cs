/*
 * Holds the activated tickets shown in a carousel and the one currently displayed. OnInitialize
 * sets screen brightness to 1f and hooks the entry whose Activation is the same object as
 * ActiveItem's. When that entry reports a positive Height, the loading page is hidden.
 * ProductsActivated and ActiveItem must be set before OnInitialize is called.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using MobileTicket.Forms.Annotations;
using MobileTicket.Forms.Infrastructure.Cancellation;
using MobileTicket.Forms.Services;
using Xamarin.Forms;

namespace MobileTicket.Forms.Content.ViewModels.TravelTickets
{
    public class TravelTicketsCarouselViewModel : INotifyPropertyChanged, IHaveCancellationTokenSource
    {
        #region Fields

        private readonly IBrightnessService _brightnessService;
        private readonly ILoadingPageService _loadingPageService;

        #endregion

        #region Properties

        public List<TravelTicketSynthesisViewModel> ProductsActivated { set; get; } =
            new List<TravelTicketSynthesisViewModel>();

        /// <summary>
        /// Exposed through IHaveCancellationTokenSource; nothing in this class reads the token.
        /// </summary>
        public CancellationTokenSource CancellationTokenSource { get; } = new CancellationTokenSource();

        #endregion

        #region Constructors

        public TravelTicketsCarouselViewModel(
            IBrightnessService brightnessService,
            ILoadingPageService loadingPageService)
        {
            _brightnessService = brightnessService;
            _loadingPageService = loadingPageService;
        }

        #endregion

        public TravelTicketSynthesisViewModel ActiveItem { set; get; }

        public void OnInitialize()
        {
            _brightnessService.SetBrightness(1f);

            foreach (var product in ProductsActivated)
                if (product.Activation == ActiveItem.Activation)
                    product.PropertyChanged += (sender, e) =>
                    {
                        var viewModel = (TravelTicketSynthesisViewModel) sender;
                        // Changes to other properties, and a Height of zero or less, are ignored.
                        if (e.PropertyName == nameof(TravelTicketSynthesisViewModel.Height) && (viewModel.Height > 0))
                            _loadingPageService.HideLoadingPage();
                    };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
