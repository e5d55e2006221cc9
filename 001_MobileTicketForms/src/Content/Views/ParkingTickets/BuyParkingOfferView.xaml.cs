/*
 * Shows the parking offers for one vehicle and orders whichever offer the user taps. The
 * constructor gets the view model from the service locator, then gives it this page's navigation,
 * the offers and the vehicle before binding it. A tap sets every offer's quantity to zero and the
 * tapped one to 1, then awaits the view model's order while a loading page is shown.
 */
using System;
using System.Collections.Generic;
using CommonServiceLocator;
using MobileTicket.Forms.Content.ViewModels;
using MobileTicket.Forms.Content.ViewModels.ParkingTickets;
using MobileTicket.Forms.Localisation;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Braverix.MTicket.Shared.Parking;
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Services;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using ListView = Xamarin.Forms.PlatformConfiguration.iOSSpecific.ListView;

namespace MobileTicket.Forms.Content.Views.ParkingTickets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuyParkingOfferView : ContentPage
    {
        private readonly BuyParkingOfferViewModel _vm;
        /// <summary>
        /// Set while a tap is being handled, so that further taps are ignored until the order
        /// awaited below returns.
        /// </summary>
        private bool _isRunning;

        public BuyParkingOfferView(Models.VehicleModel vehicle, IEnumerable<Offer> offers)
        {
            InitializeComponent();
            
            // Applies only on iOS: shows the Products list's group headers in the grouped style.
            Products.On<iOS>().SetGroupHeaderStyle(GroupHeaderStyle.Grouped);
            
            Title = Translations.BUYPARKINGOFFERVIEW_TITLE;
            _vm = ServiceLocator.Current.GetInstance<BuyParkingOfferViewModel>();
            _vm.Navigation = Navigation;
            // The offers are handed to the view model, which exposes them to the bound list as
            // ProductOffers.
            _vm.SetOffers(offers);
            _vm.Vehicle = vehicle;
            BindingContext = _vm;
        }
        
        private async void Products_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (this._isRunning)
            {
                return;
            }

            this._isRunning = true;
            var loader = ServiceLocator.Current.GetInstance<ILoadingPageService>();
            loader.ShowLoadingPage();
            if (e.Item is ProductOrderItem productOrder)
            {
                // Clearing every quantity first means only the tapped item is ordered; for
                // example, quantities 2, 0, 1 become 0, 1, 0 when the second item is tapped.
                _vm.ProductOffers.ForEach(x => x.Quantity = 0);
                productOrder.Quantity = 1;
            }

            await _vm.DoOrder();
            loader.HideLoadingPage();
            // Cleared only after the loading page is hidden, so a new tap can start only once the
            // previous order has finished.
            this._isRunning = false;
        }
    }
}
