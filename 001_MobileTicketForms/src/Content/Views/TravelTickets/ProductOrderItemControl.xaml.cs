namespace MobileTicket.Forms.Content.Views.TravelTickets
{
    using System;

    using Models;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    using Localisation;

    /// <inheritdoc />
    /// <summary>
    /// Control containing Product Order Item.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductOrderItemControl : ContentView
    {
        /// <summary>
        /// Code-behind for one product row. Quantity is kept within 0 to 10 only by these handlers,
        /// and every handler acts only when BindingContext is a ProductOrderItem.
        /// </summary>
        public ProductOrderItemControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Called when [add one to card].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The EventArgs.</param>
        private void AddOneToCard(object sender, EventArgs e)
        {
            // Sets rather than increments: the price label is only visible while Quantity is not
            // above zero, so this tap always starts the cart at 1.
            if (this.BindingContext is ProductOrderItem productOrderItem) productOrderItem.Quantity = 1;
        }

        /// <summary>
        /// Events when clicked add button.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The EventArgs.</param>
        private void QuantityUpClicked(object sender, EventArgs e)
        {
            // The whole-row tap also reaches this handler, so tapping anywhere on the row adds
            // one, still capped at 10.
            if (this.BindingContext is ProductOrderItem productOrderItem && productOrderItem.Quantity < 10) productOrderItem.Quantity++;
        }

        /// <summary>
        /// Events when clicked remove button.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The EventArgs.</param>
        private void QuantityDownClicked(object sender, EventArgs e)
        {
            // At 0 the price label shows again in place of the minus and plus buttons.
            if (this.BindingContext is ProductOrderItem productOrderItem && productOrderItem.Quantity > 0) productOrderItem.Quantity--;
        }

        /// <summary>
        /// Events when clicked info button.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The EventArgs.</param>
        private void ProductInformation_Clicked(object sender, EventArgs e)
        {
            // The alert call is not awaited.
            if (this.BindingContext is ProductOrderItem productOrderItem)
                Application.Current.MainPage.DisplayAlert(string.Empty, productOrderItem.Description,  Translations.PRODUCTORDERITEMCONTROL_INFO_OK);
        }
    }
}
