/*
 * Shows a page bound to a view model obtained from the service locator, and swaps the page title
 * between its own text and a default back-button text as it appears and disappears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MobileTicket.Forms.Content.ViewModels.UserAccount.ResidentRequest;
using CommonServiceLocator;
using MobileTicket.Forms.Localisation;

namespace MobileTicket.Forms.Content.Views.UserAccount.ResidentRequest
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddPhotoIDView : ContentPage
    {
        private readonly AddPhotoIDViewModel _vm;

        public AddPhotoIDView()
        {
            _vm = ServiceLocator.Current.GetInstance<AddPhotoIDViewModel>();
            _vm.Navigation = Navigation;
            // Setting the context before InitializeComponent lets the XAML bindings resolve
            // against the view model as they are created.
            BindingContext = _vm;
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            Title = Translations.ADDPHOTOPAGE_TITLE;
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // While another page covers this one, the title holds the default back-button text
            // instead.
            Title = Translations.BACK_BUTTON_DEFAULT;
            base.OnDisappearing();
        }

    }
}
