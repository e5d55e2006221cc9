/*
 * Builds a content view whose XAML bindings use a view model taken from the service locator and
 * handed this view's navigation before the components load.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

using CommonServiceLocator;

using MobileTicket.Forms.Content.ViewModels.UserAccount;

namespace MobileTicket.Forms.Content.Views.UserAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserAccountView : ContentView
    {
		public UserAccountView() 
		{
            var viewModel = ServiceLocator.Current.GetInstance<UserAccountViewModel>();
            viewModel.Navigation = this.Navigation;
            // The binding context is set before InitializeComponent, so the elements built from
            // the XAML find the view model already in place.
            this.BindingContext = viewModel;

            InitializeComponent();
		}
	}
}
