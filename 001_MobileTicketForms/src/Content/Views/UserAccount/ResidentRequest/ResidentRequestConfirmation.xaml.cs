/*
 * Code-behind for the resident request confirmation page. It resolves its view model from the
 * service locator, gives it this page's navigation, binds it, then builds the XAML. The title
 * switches between the confirmation title and default back-button text as the page appears and
 * disappears, and the close button submits the request.
 */
using MobileTicket.Forms.Content.ViewModels.UserAccount.ResidentRequest;
using MobileTicket.Forms.Localisation;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using CommonServiceLocator;

namespace MobileTicket.Forms.Content.Views.UserAccount.ResidentRequest
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResidentRequestConfirmationView : ContentPage
    {
        ResidentRequestConfirmationViewModel _vm;


        public ResidentRequestConfirmationView()
        {
            Title = Translations.RESIDENT_CONFIRMATION_TITLE;
            _vm = ServiceLocator.Current.GetInstance<ResidentRequestConfirmationViewModel>();
            // The view model receives this page's navigation stack before binding.
            _vm.Navigation = Navigation;
            BindingContext = _vm;

            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            Title = Translations.RESIDENT_CONFIRMATION_TITLE;
            base.OnAppearing();
        }
        protected override void OnDisappearing()
        {
            // Swapping the title on leave shows default back text on the next page.
            Title = Translations.BACK_BUTTON_DEFAULT;
            base.OnDisappearing();
        }
        private async void GeneralSaleConditions_Clicked(object sender, EventArgs e)
        {
            await Launcher.OpenAsync(new Uri("http://legal.transit.example/"));
        }

        async void CloseButton_Clicked(object sender, EventArgs e)
        {
            // Closing hands off to the view model's submit step.
            await _vm.SubmitRequestAsync();
        }
    }
}
