/*
 * A Xamarin.Forms view that loads its XAML layout, then makes its progress bar taller on Android
 * only.
 */
namespace MobileTicket.Forms.Content.Views.ETickets {
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ParkingTicketSynthesisTemplate : global::Xamarin.Forms.ContentView {
        
        public ParkingTicketSynthesisTemplate() {
            this.InitializeComponent();
            // InitializeComponent must run first, because it creates ParkingProgressBar from the
            // XAML.
            if ((global::Xamarin.Forms.Device.RuntimePlatform == "Android")) {
                this.ParkingProgressBar.ScaleY = 7D;
            }
        }
    }
}
