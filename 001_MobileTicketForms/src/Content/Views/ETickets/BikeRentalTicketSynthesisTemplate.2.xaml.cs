/*
 * Code-behind for a view whose layout comes from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MobileTicket.Forms.ViewModels;

using Plugin.InputKit.Shared.Controls;

namespace MobileTicket.Forms.Content.Views.ETickets
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BikeRentalTicketSynthesisTemplate : ContentView
	{
		public BikeRentalTicketSynthesisTemplate()
		{
			// Builds the controls declared in the XAML; without this call the view stays empty.
			InitializeComponent();
		}

	}
}
