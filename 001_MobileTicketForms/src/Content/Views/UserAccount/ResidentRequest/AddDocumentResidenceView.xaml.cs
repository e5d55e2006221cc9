/*
 * A Xamarin.Forms page that resolves its view model from the service locator, gives it this page's
 * navigation and binds to it before the XAML loads. It swaps its title as it appears and
 * disappears, opens a modal list of authorized documents, and removes tapped documents from the
 * view model's list.
 */
using MobileTicket.Forms.Content.ViewModels.UserAccount.ResidentRequest;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Content.Views.UserAccount.ResidentRequest
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddDocumentResidenceView : ContentPage
    {
        private readonly AddDocumentResidenceViewModel _vm;

        public AddDocumentResidenceView()
        {
            _vm = CommonServiceLocator.ServiceLocator.Current.GetInstance<AddDocumentResidenceViewModel>();
            _vm.Navigation = Navigation;
            // The binding context is set before InitializeComponent, so the XAML bindings resolve
            // against the view model as the page is built.
            BindingContext = _vm;
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            Title = Localisation.Translations.ADDRESIDENCEPAGE_TITLE;
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // OnAppearing sets the page title back when the page shows again.
            Title = Localisation.Translations.BACK_BUTTON_DEFAULT;
            base.OnDisappearing();
        }

        private void AuthorizedDocuments_Clicked(object sender, System.EventArgs e)
        {
            // The push goes onto the main page's modal stack rather than this page's Navigation,
            // and it is not awaited.
            Application.Current.MainPage.Navigation.PushModalAsync(new AddDocumentResidenceAuthorizedDocuments());
        }

        private void DeleteDocument_Tapped(object sender, System.EventArgs e)
        {
            TappedEventArgs tappedEventArgs = e as TappedEventArgs;

            if (tappedEventArgs != null)
            {
                // Taps without a ContentFile parameter are ignored, so nothing is removed.
                ContentFile file = tappedEventArgs.Parameter as ContentFile;
                if (file != null)
                {
                    _vm.Documents.Remove(file);
                }
            }
        }
    }
}
