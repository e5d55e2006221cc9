/*
 * Page that resolves its view model from the service locator, hands it the page's Navigation and
 * binds to it. The title changes as the page appears and disappears, and the confirm click runs
 * the view model's email-confirmation command.
 */
using System;
using CommonServiceLocator;
using MobileTicket.Forms.Content.ViewModels.UserAccount;
using MobileTicket.Forms.Localisation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Content.Views.UserAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserAccountDataLinkMailView : ContentPage
    {
        private UserAccountDataLinkMailViewModel _vm;

        public UserAccountDataLinkMailView()
        {
            // The view model is set up and bound before InitializeComponent, so the XAML bindings
            // find it when they are built.
            _vm = ServiceLocator.Current.GetInstance<UserAccountDataLinkMailViewModel>();
            _vm.Navigation = this.Navigation;
            this.BindingContext = _vm;

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            this.Title = Translations.USERACCOUNTLINKMODEVIEW_TAB;

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // While another page covers this one, the title shows the back-button text instead of
            // the tab text.
            this.Title = Translations.BACK_BUTTON_DEFAULT;

            base.OnDisappearing();
        }

        private void ConfirmButton_OnClicked(object sender, EventArgs e)
        {
            _vm.ConfirmEmailCommand.Execute(null);
        }
    }
}
