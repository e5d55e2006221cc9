/*
 * Page for setting a parking offer for a vehicle, with separate hour and minute entry fields. The
 * constructor resolves the view model from the service locator, gives it the page's navigation and
 * the vehicle, binds it, and then shows the passed offer. Focusing either field clears any text in
 * it. The first time the hour field is cleared, a handler is attached that moves focus to minutes
 * once two characters are typed.
 */
using System;

using MobileTicket.Forms.Content.ViewModels;
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Content.ViewModels.ParkingTickets;
using Braverix.MTicket.Shared.Parking;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CommonServiceLocator;

namespace MobileTicket.Forms.Content.Views.ParkingTickets
{    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetParkingOfferView : ContentPage
	{
        #region --Private properties--

        private bool _subscribed;
        private bool _isRunning;
        #endregion

        public SetParkingOfferView (VehicleModel vehicle, Offer offer)
		{
            Title = Localisation.Translations.SETPARKINGOFFERVIEW_TITLE;

            var vm = ServiceLocator.Current.GetInstance<SetParkingOfferViewModel>();
            vm.Navigation = Navigation;
            vm.Vehicle = vehicle;
            BindingContext = vm;

			InitializeComponent ();
            vm.DisplayFirstOffer(offer);

            // These handlers can only be attached after InitializeComponent, which creates
            // EntryHour and EntryMinutes.
            EntryHour.Focused += EntryHour_Focused;
            EntryMinutes.Focused += EntryMinutes_Focused;
		}

        private void EntryMinutes_Focused(object sender, FocusEventArgs e)
        {
                if (!string.IsNullOrEmpty(EntryMinutes.Text))
                {
                    EntryMinutes.ClearValue(Entry.TextProperty);
                }
        }


        private void EntryHour_Focused(object sender, FocusEventArgs e)
        {
            if (!string.IsNullOrEmpty(EntryHour.Text))
            {
                EntryHour.ClearValue(Entry.TextProperty);

                // The flag attaches the text-change handler once, however often the field is
                // refocused, so each change runs it a single time.
                if (!_subscribed)
                {
                    EntryHour.TextChanged += EntryHour_OnTextChanged;
                    _subscribed = true;
                }
            }
        }

        void GoBackButton_Clicked(object sender, EventArgs e)
        {
            if (_isRunning) { return; }

            _isRunning = true;
            Application.Current.MainPage.Navigation.PopAsync();

            _isRunning = false;
        }

        void EntryHour_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = sender as Entry;

            // For example, typing "0" then "9" gives "09", which has length 2, so focus jumps to
            // minutes; a length of 1 or 3 leaves focus where it is.
            if(entry != null && !string.IsNullOrEmpty(entry.Text) && entry.Text.Length == 2)
            {
                EntryMinutes.Focus();
            }
        }
	}
}
