/*
 * A page that gets its view model from the service locator, binds to it and hands it navigation
 * and the profile-request flag. Each time the page shows, it refreshes the account state; while
 * hidden it shows the back-button title.
 */
using System;

using CommonServiceLocator;

using MobileTicket.Forms.Content.ViewModels.UserAccount;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Content.Views.UserAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserAccountDataView : ContentPage
    {
        private readonly UserAccountDataViewModel _vm;

        public UserAccountDataView(bool fromProfileRequest = false)
        {
            Title = Localisation.Translations.USERACCOUNTLINKMODEVIEW_TAB;
            _vm = ServiceLocator.Current.GetInstance<UserAccountDataViewModel>();
            _vm.Navigation = Navigation;
            _vm.FromProfileRequest = fromProfileRequest;
            // The binding context is set before InitializeComponent so the XAML bindings resolve
            // against the view model.
            BindingContext = _vm;
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            // Resets the title that OnDisappearing swapped for the back-button text.
            Title = Localisation.Translations.USERACCOUNTLINKMODEVIEW_TAB;
            // The refresh finishes before base.OnAppearing runs.
            await _vm.DisplayCurrentUserAccountState();
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            Title = Localisation.Translations.BACK_BUTTON_DEFAULT;
            // Polling stops while the page is hidden; OnAppearing starts it again for a pending
            // state.
            _vm.CleanTimer();
            base.OnDisappearing();
        }
    }
}
