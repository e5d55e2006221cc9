/*
 * A Xamarin.Forms page that completes an order of one of four kinds: a bike rental deposit, travel
 * items, hourly parking, or a parking contract. Each constructor gets a CompleteOrderViewModel
 * from the service locator, fills in only the fields its order kind needs, sets OrderType and
 * binds the view model to the page. The view model's data load runs only in Activate. Confirmation
 * is passed to the view model behind a flag that ignores repeated taps. Leaving the page clears
 * the payment service's temporary credit card.
 */
using CommonServiceLocator;
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Content.ViewModels;
using MobileTicket.Forms.Infrastructure.Navigation;
using MobileTicket.Forms.Localisation;
using MobileTicket.Forms.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using Braverix.MTicket.Shared.Parking;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Content.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompleteOrderView : ContentPage, IActivateOnShellChange
    {
        /// <summary>
        /// Set while Confirm is awaited so that a second tap on the confirm button returns at once
        /// instead of starting a second confirmation.
        /// </summary>
        private bool _isRunning = false;
        private readonly CompleteOrderViewModel _vm;

        // RentalBikeOrder
        public CompleteOrderView(decimal depositAmount, decimal hourPrice)
        {
            Title = Translations.COMPLETEORDERVIEW_TITLE;
            InitializeComponent();
            _vm = ServiceLocator.Current.GetInstance<CompleteOrderViewModel>();
            // Gives the view model the main page's navigation stack for its own page changes.
            _vm.Navigation = Application.Current.MainPage.Navigation;
            _vm.BikeRentalHour = hourPrice;
            _vm.BikeRentalDeposit = depositAmount;
            _vm.OrderType = ProductOrderType.BikeRentalDeposit;
            BindingContext = _vm;
        }

        // TravelOrder
        public CompleteOrderView(ProductOrderItem[] items)
        {
            Title = Translations.COMPLETEORDERVIEW_TITLE;
            InitializeComponent();
            // Only the travel and contract orders show order lines, so only their constructors set
            // this template.
            OrderLines.ItemTemplate = CreateOrderLineTemplate();
            _vm = ServiceLocator.Current.GetInstance<CompleteOrderViewModel>();
            _vm.Navigation = Application.Current.MainPage.Navigation;
            // Copies the given array into an observable collection that the bound list can track.
            _vm.OrderItems = new ObservableCollection<ProductOrderItem>(items);
            _vm.OrderType = ProductOrderType.Travel;
            BindingContext = _vm;
        }

        // ParkingHoursOrder (ordre hors-forfait)
        public CompleteOrderView(Offer parkingOffer, bool displayMinimalDurationErrorMessage, bool displayMaximalDurationErrorMessage, VehicleModel vehicle)
        {
            Title = Translations.COMPLETEORDERVIEW_TITLE;
            _vm = ServiceLocator.Current.GetInstance<CompleteOrderViewModel>();
            _vm.Navigation = Application.Current.MainPage.Navigation;
            _vm.ParkingOffer = parkingOffer;
            _vm.OrderType = ProductOrderType.ParkingHours;
            _vm.Vehicle = vehicle;
            // Records the current local time, with its offset, as the start point for the offer's
            // dates.
            _vm.StartSettingOfferDate = DateTimeOffset.Now;
            _vm.DisplayMaximalDurationErrorMessage = displayMaximalDurationErrorMessage;
            _vm.DisplayMinimalDurationErrorMessage = displayMinimalDurationErrorMessage;
            InitializeComponent();
            BindingContext = _vm;
        }

        // Parkingcontract (forfait div-parking)
        public CompleteOrderView(ProductOrderItem item, Offer parkingOffer, VehicleModel vehicle)
        {
            Title = Translations.COMPLETEORDERVIEW_TITLE;
            _vm = ServiceLocator.Current.GetInstance<CompleteOrderViewModel>();
            _vm.Navigation = Application.Current.MainPage.Navigation;
            // The single contract item is wrapped in a one-element array so it appears as one
            // order line.
            _vm.OrderItems = new ObservableCollection<ProductOrderItem>(new[] { item });
            _vm.ParkingOffer = parkingOffer;
            _vm.OrderType = ProductOrderType.ParkingContract;
            _vm.Vehicle = vehicle;
            InitializeComponent();
            OrderLines.ItemTemplate = CreateOrderLineTemplate();
            BindingContext = _vm;
        }

        private async void CreditCardsList_SelectedItemChanged(object sender, EventArgs e)
        {
            // BindingContext is the same view model that every constructor assigns.
            await ((CompleteOrderViewModel)BindingContext).CreateCardIfRequired();
        }

        /// <summary>
        /// Both the check and the set of the flag happen before the first await, so a tap that
        /// arrives during Confirm sees the flag already set.
        /// </summary>
        private async void ConfirmButton_Clicked(object sender, EventArgs e)
        {
            if (_isRunning)
                return;
            _isRunning = true;
            await _vm.Confirm();
            _isRunning = false;
        }

        protected override void OnDisappearing()
        {
            // Runs each time the page disappears, so the temporary card does not outlast this
            // visit to the page.
            ServiceLocator.Current.GetInstance<IPaymentService>().ClearTemporaryCreditCard();
        }

        private async void GeneralSaleConditions_Clicked(object sender, EventArgs e)
        {
            await Launcher.TryOpenAsync(new Uri("http://sales-terms.example/"));
        }

        /// <summary>
        /// Called through IActivateOnShellChange. The load gets CancellationToken.None, so nothing
        /// here can cancel it.
        /// </summary>
        public async void Activate()
        {
            await _vm.DoLoad(CancellationToken.None);
        }
    }
}
