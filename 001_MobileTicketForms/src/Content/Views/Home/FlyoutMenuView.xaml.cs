using MobileTicket.Forms.Content.ViewModels.HomePageMap;
using MobileTicket.Forms.Content.Views.Analytics;
using MobileTicket.Forms.Content.Views.Home;
using MobileTicket.Forms.Content.Views.LiveAssistance;
using MobileTicket.Forms.Content.Views.NFC;
using MobileTicket.Forms.Content.Views.NFC.Old;
using MobileTicket.Forms.Content.Views.Products;
using MobileTicket.Forms.Content.Views.Settings;
using MobileTicket.Forms.Content.Views.Tickets;
using MobileTicket.Forms.Content.Views.TravelTickets;
using MobileTicket.Forms.Content.Views.UserAccount;
using MobileTicket.Forms.Converters;
using MobileTicket.Forms.Services;
using MobileTicket.Forms.Services.Accounts;
using MobileTicket.Forms.Shared;
using MobileTicket.Forms.Shared.Extensions;
using Plugin.LocalNotification;
using Braverix.MTicket.Shared.Transport;
using Braverix.MTicket.Shared.Payment;
using Braverix.MTicket.Shared.Products;
using Braverix.MTicket.Shared.WebApi.ValidationInfo;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Content.Views.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FlyoutMenuView : ContentView
    {
        /// <summary>
        /// The view model is set before InitializeComponent so the account view binds against it
        /// from the start.
        /// </summary>
        public FlyoutMenuView()
        {
            BindingContext = new FlyoutMenuViewModel();
            InitializeComponent();
        }
    }
}
