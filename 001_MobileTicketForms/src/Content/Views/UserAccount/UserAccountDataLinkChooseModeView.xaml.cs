/*
 * Shows a Xamarin.Forms page whose view model comes from the service locator and receives this
 * page's Navigation and the given email before the XAML loads. The title shows a tab label while
 * visible and a back-button label while hidden.
 */
using MobileTicket.Forms.Content.ViewModels.UserAccount;
using Plugin.InputKit.Shared.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Content.Views.UserAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserAccountDataLinkChooseModeView : ContentPage
    {
        public UserAccountDataLinkChooseModeView(string email)
        {
            UserAccountDataLinkChooseModeViewModel userAccountDataLinkChooseModeViewModel =CommonServiceLocator.ServiceLocator.Current.GetInstance<UserAccountDataLinkChooseModeViewModel>();
            userAccountDataLinkChooseModeViewModel.Navigation = this.Navigation;
            userAccountDataLinkChooseModeViewModel.Email = email;
            // The binding context is set before InitializeComponent, so the XAML bindings attach
            // to the prepared view model.
            BindingContext = userAccountDataLinkChooseModeViewModel;
           
            InitializeComponent();
        }
 
        protected override void OnAppearing()
        {
            this.Title = Localisation.Translations.USERACCOUNTLINKMODEVIEW_TAB;
            base.OnAppearing();
        }
        protected override void OnDisappearing()
        {
            // Another page covering this one also fires this.
            this.Title = Localisation.Translations.BACK_BUTTON_DEFAULT;
            base.OnDisappearing();
        }

    }
}
