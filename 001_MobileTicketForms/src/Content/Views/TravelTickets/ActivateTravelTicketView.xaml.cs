/*
 * Shows a tappable list bound to a view model resolved from the service locator and passes each
 * tapped contract to that view model's activation command. The view model is set up once in the
 * constructor, and each shell change re-runs its initialization through Activate.
 */
using CommonServiceLocator;
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Content.ViewModels.TravelTickets;
using MobileTicket.Forms.Infrastructure.Navigation;
using MobileTicket.Forms.Localisation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Content.Views.TravelTickets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivateTravelTicketView : ContentPage, IActivateOnShellChange
    {
        private ActivateTravelTicketViewModel _vm;
        public ActivateTravelTicketView()
        {
            InitializeComponent();

            Title = Translations.BUYTRAVELTICKETSVIEW_ACTIVATE_TAB;
            _vm = ServiceLocator.Current.GetInstance<ActivateTravelTicketViewModel>();
            // The view model receives this page's navigation before binding, so its commands can
            // push pages.
            _vm.Navigation = Navigation;
            BindingContext = _vm;
        }

        /// <summary>
        /// Set while a tap is being handled, so a repeated tap during the same Execute call is
        /// ignored.
        /// </summary>
        private bool _isRunning;
        private void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (_isRunning)
            {
                return;
            }

            _isRunning = true;

            // Items that are not DisplayedContract are skipped without running the command.
            if (e.Item is DisplayedContract tmp)
            {
                _vm.NavigateToActivateTravelTicketCommand.Execute(tmp);
            }

            _isRunning = false;
        }

        /// <summary>
        /// Called on shell changes, so initialization runs each time this tab becomes active, not
        /// just once.
        /// </summary>
        public void Activate()
        {
            _vm.OnInitialize();
        }
    }
}
