/*
 * Shows a parking ticket order confirmation page. The constructor fills a view model from the
 * service locator with the ticket's plate, start, end and duration. When the page disappears, a
 * background task asks the review service whether to prompt for a review and, if so, shows a
 * review alert on the main thread. A button returns to the root of the main page's navigation
 * stack.
 */
using System;
using System.Threading.Tasks;
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Content.ViewModels.ParkingTickets;
using MobileTicket.Forms.Content.Views.RequestReview;
using MobileTicket.Forms.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Content.Views.ParkingTickets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmParkingTicketOrderView : ContentPage
    {
        readonly IRequestReviewService _requestReviewService;
        readonly IDisplayCustomAlertService _displayCustomAlertService;

        public ConfirmParkingTicketOrderView(ParkingTicketModel parkingTicket)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            
            // The view model is resolved and filled before InitializeComponent, so the XAML
            // bindings start from the ticket's values.
            ConfirmParkingTicketOrderViewModel confirmParkingTicketOrderViewModel = CommonServiceLocator.ServiceLocator.Current.GetInstance<ConfirmParkingTicketOrderViewModel>();
            BindingContext = confirmParkingTicketOrderViewModel;
            confirmParkingTicketOrderViewModel.LicensePlate = parkingTicket.VehicleLicensePlate;
            // Duration is end minus start validity, e.g. 10:00 to 12:30 gives a TimeSpan of 2:30.
            confirmParkingTicketOrderViewModel.ParkingDuration = parkingTicket.EndValidity - parkingTicket.StartValidity;
            confirmParkingTicketOrderViewModel.StartParkingDate = parkingTicket.StartValidity;
            confirmParkingTicketOrderViewModel.EndParkingDate = parkingTicket.EndValidity;

            _requestReviewService = ((IServiceProvider)CommonServiceLocator.ServiceLocator.Current).GetService<IRequestReviewService>();
            _displayCustomAlertService = ((IServiceProvider)CommonServiceLocator.ServiceLocator.Current).GetService<IDisplayCustomAlertService>();
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // The check is not awaited, so base.OnDisappearing runs without waiting for the review
            // service.
            Task.Run(async () =>
            {
                if (await _requestReviewService.ShouldDisplayRequestReview())
                {
                    // Showing the alert is UI work, so it is sent back to the main thread from the
                    // background task.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        _displayCustomAlertService.ShowCustomerAlert(new RequestReviewView());
                    });
                }
            });
            
            base.OnDisappearing();
        }

        async void GoToHomeViewButton_Clicked(object sender, EventArgs e)
        {
            // PopToRootAsync leaves only the first page of the main page's navigation stack.
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                await Application.Current.MainPage.Navigation.PopToRootAsync();
            });
        }
    }
}
