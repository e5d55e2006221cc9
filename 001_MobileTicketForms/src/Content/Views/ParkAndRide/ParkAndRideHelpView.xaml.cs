/*
 * Help page that opens on the bike-taking section and, when closed, slides its layout down before
 * asking the custom alert service to hide it.
 */
using MobileTicket.Forms.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Content.Views.ParkAndRide
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParkAndRideHelpView : ContentPage
    {
        public enum BikeHelpChapter
        {
            TakingABike = 1,
            UsingPadlock = 2,
            ReturningBike = 3
        }
        public ParkAndRideHelpView()
        {
            InitializeComponent();
            TakingBike.IsVisible = true;

        }

        private void ButtonClose_OnClicked(object sender, System.EventArgs e)
        {
            double max = Application.Current.MainPage.Height/2;
            bool closing = false;
            Animation animation = new Animation((m) =>
            {
                // Example: at m = max the top margin is half the page height and the side margins
                // have grown from 40 to 70.
                HelpBikeLayout.Margin = new Thickness(40+30*((m)/max), m,40 + 30 * ((m) / max), 0);
                // The closing flag keeps HideCustomAlert to one call even if the callback runs
                // again at max.
                if (m >= max && !closing)
                {
                    CommonServiceLocator.ServiceLocator.Current.GetInstance<IDisplayCustomAlertService>().HideCustomAlert();
                    closing = true;
                }
            }, 0, max);
            // The margin sweep from 0 to max takes 150 ms.
            animation.Commit(this, "ExitAnimation", length: 150);
        }
    }
}
