/*
 * Code-behind for the order-completion page: it logs when the page appears and disappears, copies
 * the card chosen in a Picker into the CompleteOrderViewModel, forwards the sale-conditions click
 * to the view model's PDF command, and reloads the card list from the credit card service on
 * Activate. Each handler reads the view model from BindingContext and does nothing when it is not
 * a CompleteOrderViewModel.
 */
using System;
using MobileTicket.Forms.Infrastructure.DependenceInjection;
using MobileTicket.Forms.Infrastructure.Log;
using MobileTicket.Forms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CreditCardDto = MobileTicket.Forms.ViewModels.CreditCardDto;
using MobileTicket.Forms.Infrastructure.Navigation;

namespace MobileTicket.Forms.Content.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompleteOrderView : ContentPage, IActivateOnShellChange
    {
        public CompleteOrderView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Logger.Add(new ContentPageUxEvent("CompleteOrderView Appearing"));
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Logger.Add(new ContentPageUxEvent("CompleteOrderView Disappearing"));
        }

        private void CreditCardsList_SelectedItemChanged(object sender, EventArgs e)
        {
            var viewModel = BindingContext as CompleteOrderViewModel;
            var creditCardList = sender as Picker;
            // A null SelectedItem is ignored, so clearing the picker keeps the previously selected
            // card.
            if (creditCardList != null && creditCardList.SelectedItem != null && viewModel != null)
            {
                // An item that is not a CreditCardDto becomes null through the cast.
                viewModel.SelectedCard = creditCardList.SelectedItem as CreditCardDto;
            }
        }

        private void GeneralSaleConditions_Clicked(object sender, EventArgs e)
        {
            var viewModel = BindingContext as CompleteOrderViewModel;
            viewModel?.ShowPdfCgvCommand?.Execute(null);
        }

        public void Activate()
        {
            if (BindingContext is CompleteOrderViewModel viewModel)
            {
                // Builds a new collection on every activation, replacing the old one rather than
                // updating it.
                viewModel.CreditCards = new System.Collections.ObjectModel.ObservableCollection<CreditCardDto>(AutofacResolver.Resolve<ICreditCardService>().GetCreditCards());
            }
        }
    }
}
