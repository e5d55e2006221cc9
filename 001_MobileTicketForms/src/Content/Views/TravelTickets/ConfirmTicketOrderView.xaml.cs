/*
 * Shows a ticket-order confirmation page whose view model is resolved from the service locator and
 * given the page's navigation and the contract id. Ticket activation is delegated to that view
 * model, and both navigation buttons return to the root of the app's main navigation stack.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CommonServiceLocator;
using MobileTicket.Forms.Content.ViewModels.TravelTickets;

namespace MobileTicket.Forms.Content.Views.TravelTickets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmTicketOrderView : ContentPage
    {
        /// <summary>
        /// True while an activation is awaited, so repeated taps in that time do not start a second
        /// activation.
        /// </summary>
        private bool _isRunning;
        public ConfirmTicketOrderView(long? contractId)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            var viewModel = ServiceLocator.Current.GetInstance<ConfirmTicketOrderViewModel>();
            // The view model gets this page's navigation, not the application main page's.
            viewModel.Navigation = this.Navigation;
            this.BindingContext = viewModel;
            ((ConfirmTicketOrderViewModel)this.BindingContext).ContractId = contractId;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        async void ActivateButton_Clicked(object sender, EventArgs e)
        {
            if (_isRunning)
            {
                return;
            }
            _isRunning = true;
            await ((ConfirmTicketOrderViewModel)this.BindingContext).ActivateTicket();
            _isRunning = false;
        }

        async void GoToHomeViewButton_Clicked(object sender, EventArgs e)
        {
            await Xamarin.Forms.Device.InvokeOnMainThreadAsync(async () =>
            {
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PopToRootAsync(true);
            });

        }

        /// <summary>
        /// Does the same as the home button: it pops to the root page, with animation, on the main
        /// thread.
        /// </summary>
        async void GoToActivateTicketsButton_Clicked(object sender, EventArgs e)
        {

            await Xamarin.Forms.Device.InvokeOnMainThreadAsync(async () =>
            {
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PopToRootAsync(true);
            });

        }


    }
}
