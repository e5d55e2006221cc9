/*
 * Code-behind for a compiled XAML content view, whose constructor only builds the view from its
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Content.Views.ETickets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BikeRentalTicketSynthesisTemplate : ContentView
    {
        #region Public constructors
        public BikeRentalTicketSynthesisTemplate()
        {
            // Builds the element tree from the paired XAML, so it must run before any named
            // element is used.
            InitializeComponent();
        }
        #endregion
		
    }
}
