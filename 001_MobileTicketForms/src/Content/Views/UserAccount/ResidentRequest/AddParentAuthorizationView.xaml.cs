/*
 * Resolves the page's view model from the service locator, gives it this page's navigation, and
 * binds it before the XAML is loaded.
 */
using CommonServiceLocator;
using MobileTicket.Forms.Content.ViewModels.UserAccount.ResidentRequest;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Content.Views.UserAccount.ResidentRequest
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddParentAuthorizationView
    {
        public AddParentAuthorizationView()
        {
            var viewmodel = ServiceLocator.Current.GetInstance<AddParentAuthorizationViewModel>();
            viewmodel.Navigation = Navigation;
            // The binding context is set before InitializeComponent, so the XAML bindings find the
            // view model when the elements are created.
            this.BindingContext = viewmodel;
            InitializeComponent();
        }
    }
}
