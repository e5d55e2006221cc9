/*
 * Builds the cart confirmation page and a row template for its lines. The constructor loads the
 * XAML layout. CreateOrderLineTemplate returns a DataTemplate whose factory builds a four-column
 * grid cell for each bound item, reading Name, Price and Quantity from that item's binding
 * context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MobileTicket.Forms.Infrastructure.Navigation;

namespace MobileTicket.Forms.Content.Views
{
    /// <summary>
    /// La page de confirmation du panier
    /// </summary>
    public partial class CompleteOrderView : ContentPage, IActivateOnShellChange
    {
        public CompleteOrderView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Le modèle d'affichage d'une ligne du panier
        /// </summary>
        private DataTemplate CreateOrderLineTemplate()
        {
            // The lambda runs once per displayed row, so every row gets its own grid and labels
            // instead of sharing controls.
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                // The star widths 2:3:2:1 split the row into eighths: picture 2/8, name 3/8, price
                // 2/8 and quantity 1/8. On a row 320 units wide that gives 80, 120, 80 and 40.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition());

                var picto = new Image
                {
                    Source = "PictoTicket.png",
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };
                grid.Children.Add(picto, 0, 0);

                var nameLabel = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center
                };
                // The bindings are paths on each row's binding context, so the item shown must
                // expose Name, Price and Quantity for these labels to fill.
                nameLabel.SetBinding(Label.TextProperty, "Name");
                grid.Children.Add(nameLabel, 1, 0);

                var priceLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // The price is shown with two decimals and a euro sign, so 12.5 displays as "12.50
                // €".
                priceLabel.SetBinding(Label.TextProperty, "Price", stringFormat: "{0:F2} €");
                grid.Children.Add(priceLabel, 2, 0);

                var quantityLabel = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center
                };
                // A quantity of 3 displays as "x 3".
                quantityLabel.SetBinding(Label.TextProperty, "Quantity", stringFormat: "x {0}");
                grid.Children.Add(quantityLabel, 3, 0);

                // The grid is wrapped in a ViewCell because the template must produce a cell
                // rather than a bare view.
                return new ViewCell { View = grid };
            });
        }
    }
}
