/*
 * Code-behind for the ticket-buying page: it resolves its view model from the service locator,
 * gives it this page's navigation, binds it and loads data at construction and on each Activate
 * call, while order clicks go to the view model.
 */
using System;
using CommonServiceLocator;
using MobileTicket.Forms.Content.ViewModels.TravelTickets;
using MobileTicket.Forms.Infrastructure.Navigation;
using Xamarin.Forms;

namespace MobileTicket.Forms.Content.Views.TravelTickets
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class BuyTravelTicketsView : ContentPage, IActivateOnShellChange
    {
        /// <summary>
        /// Set while an order is awaited, so extra taps during that time return at once.
        /// </summary>
        private bool _isRunning;
        private readonly BuyTravelTicketsViewModel _vm;

        public BuyTravelTicketsView()
        {
            InitializeComponent();
            Title = Localisation.Translations.BUYTRAVELTICKETSVIEW_BUY_TAB;


            _vm = ServiceLocator.Current.GetInstance<BuyTravelTicketsViewModel>();
            _vm.Navigation = Navigation;

            BindingContext = _vm;

            _vm.DoLoad();
        }

        private async void OrderButton_OnClicked(object sender, EventArgs e)
        {
            if (_isRunning)
            {
                return;
            }
            _isRunning = true;
            await _vm.DoOrder();
            _isRunning = false;
        }

        /// <summary>
        /// Reloads the same view model instance, so bound data is refreshed rather than rebuilt.
        /// </summary>
        public void Activate()
        {
            _vm.DoLoad();
        }
    }
}
