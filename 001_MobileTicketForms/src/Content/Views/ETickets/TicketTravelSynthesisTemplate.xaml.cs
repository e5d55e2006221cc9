/*
 * Sets up the travel ticket synthesis view from its compiled XAML, then stretches the progress bar
 * vertically on Android.
 */
using MobileTicket.Forms.Content.ViewModels.ETickets;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;



namespace MobileTicket.Forms.Content.Views.ETickets
{    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TravelTicketSynthesisTemplate : ContentView
	{
		public TravelTicketSynthesisTemplate ()
		{			
			// Must run first, because it assigns TravelProgressBar, which the Android branch uses.
			InitializeComponent ();
			if (Device.RuntimePlatform == "Android") 
			{
				TravelProgressBar.ScaleY = 7;
			}
		}	
	}
}
