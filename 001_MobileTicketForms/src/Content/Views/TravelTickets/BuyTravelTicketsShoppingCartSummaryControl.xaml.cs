/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from XAML compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Content.Views.TravelTickets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuyTravelTicketsShoppingCartSummaryControl : ContentView
    {
        public BuyTravelTicketsShoppingCartSummaryControl ()
        {
            // Builds the XAML-defined child elements, so named elements stay null until this call.
            InitializeComponent();
        }
    }
}
