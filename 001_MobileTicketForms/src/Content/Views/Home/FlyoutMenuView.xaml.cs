/*
 * Hosts the flyout menu and gives it a new FlyoutMenuViewModel as its binding context. The context
 * is set before InitializeComponent, so the XAML bindings resolve against the view model as soon
 * as the controls are created.
 */
using MobileTicket.Forms.Content.ViewModels.HomePageMap;
using MobileTicket.Forms.Content.Views.Home;
using MobileTicket.Forms.Content.Views.TravelTickets;
using MobileTicket.Forms.Content.Views.UserAccount;
using MobileTicket.Forms.Converters;
using MobileTicket.Forms.Services;
using Plugin.LocalNotification;
using Braverix.MTicket.Shared.Transport;
using Braverix.MTicket.Shared.Payment;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Content.Views.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FlyoutMenuView : ContentView
    {
        public FlyoutMenuView()
        {
            BindingContext = new FlyoutMenuViewModel();
            InitializeComponent();
        }
    }
}
