/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from XAML compiled at build
 * time.
 */
using MobileTicket.Forms.Content.ViewModels.ETickets;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Content.Views.ETickets {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BikeRentalTicketSynthesisTemplate : ContentView {
		public BikeRentalTicketSynthesisTemplate() {
			// Builds the controls declared in the paired XAML; the view is empty without this
			// call.
			InitializeComponent();
		}
	}
}
