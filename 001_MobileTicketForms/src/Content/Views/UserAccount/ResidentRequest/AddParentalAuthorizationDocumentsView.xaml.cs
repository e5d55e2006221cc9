/*
 * Xamarin.Forms page for parental authorization documents: it resolves its view model from the
 * service locator, binds to it, and sets the title while visible. Adding documents opens a modal
 * page, and tapping delete removes that file from the view model's Documents collection.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CommonServiceLocator;
using MobileTicket.Forms.Content.ViewModels.UserAccount.ResidentRequest;
using MobileTicket.Forms.Localisation;

namespace MobileTicket.Forms.Content.Views.UserAccount.ResidentRequest
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddParentalAuthorizationDocumentsView : ContentPage
    {
        readonly AddParentalAuthorizationDocumentsViewModel _vm;
        public AddParentalAuthorizationDocumentsView()
        {
            _vm = ServiceLocator.Current.GetInstance<AddParentalAuthorizationDocumentsViewModel>();
            // The view model gets this page's Navigation before it becomes the binding context.
            _vm.Navigation = Navigation;
            BindingContext = _vm;

            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            this.Title = Translations.ADDPARENTAUTHORIZATION_TITLE;
            base.OnAppearing();
        }
        protected override void OnDisappearing()
        {
            // The title switches to the back-button text while hidden; OnAppearing restores it.
            this.Title = Translations.BACK_BUTTON_DEFAULT;
            base.OnDisappearing();
        }

        private void AuthorizedDocuments_Clicked(object sender, EventArgs e)
        {
            // The modal goes on the main page's navigation, and the push is not awaited.
            Application.Current.MainPage.Navigation.PushModalAsync(new AddDocumentResidenceAuthorizedDocuments());
        }

        private void DeleteDocument_Tapped(object sender, EventArgs e)
        {
            TappedEventArgs tappedEventArgs = e as TappedEventArgs;
            if (tappedEventArgs != null)
            {
                // Only a ContentFile parameter triggers removal; any other tap is ignored.
                if (tappedEventArgs.Parameter is ContentFile file)
                {
                    _vm.Documents.Remove(file);
                }
            }
        }
    }
}
