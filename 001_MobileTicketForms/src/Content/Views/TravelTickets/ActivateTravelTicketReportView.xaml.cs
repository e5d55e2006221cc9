/*
 * Shows the outcome of a travel product activation. The constructor resolves the view model and
 * two services through the service locator, gives the activation result to the view model and
 * binds the page to it. When the page leaves the screen, a background check decides whether to
 * show a review request. The buttons either announce the activation and return to the navigation
 * root, or add a passenger through the view model.
 */
using System;
using MobileTicket.Forms.Content.ViewModels.TravelTickets;
using MobileTicket.Forms.Localisation;
using MobileTicket.Forms.Messages;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CommonServiceLocator;
using MobileTicket.Forms.Services;
using MobileTicket.Forms.Content.Views.RequestReview;
using Braverix.MTicket.Shared.Transport;

namespace MobileTicket.Forms.Content.Views.TravelTickets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivateTravelTicketReportView : ContentPage
    {
        private ActivateTravelTicketReportViewModel _vm;
        private readonly IRequestReviewService _requestReviewService;
        private readonly IDisplayCustomAlertService _displayCustomAlertService;
        /// <summary>
        /// Set while an add-passenger call is awaited, so repeated taps during that call are
        /// ignored.
        /// </summary>
        private bool _isRunning;

        public ActivateTravelTicketReportView(ProductActivationResult activatedProduct)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            _vm = ServiceLocator.Current.GetInstance<ActivateTravelTicketReportViewModel>();
            _vm.ProductActivationResult = activatedProduct;
            _requestReviewService = ServiceLocator.Current.GetService<IRequestReviewService>();
            _displayCustomAlertService = ServiceLocator.Current.GetService<IDisplayCustomAlertService>();
            BindingContext = _vm;

            InitializeComponent();
        }

        protected override void OnDisappearing()
        {
            // The review check runs off the UI thread so base.OnDisappearing is not held up;
            // showing the alert is marshalled back to the main thread.
            Task.Run(async () =>
            {
                if (await _requestReviewService.ShouldDisplayRequestReview())
                {
                    Device.BeginInvokeOnMainThread(() => _displayCustomAlertService.ShowCustomerAlert(new RequestReviewView()));
                }
            });

            base.OnDisappearing();
        }


        private async void GoToHomeButton_Clicked(object sender, EventArgs e)
        {
            // The message goes out before the pop, so subscribers hear of the activation while
            // this page is still on the stack.
            MessagingCenter.Send(Application.Current, AppMessage.TravelTicketActivated);
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                await Application.Current.MainPage.Navigation.PopToRootAsync();
            });
        }

        private async void AddPassengerButton_Clicked(object sender, EventArgs e)
        {
            if (_isRunning)
                return;
            _isRunning = true;

            await _vm.AddPassenger();

            _isRunning = false;
        }
    }
}
