/*
 * Page that takes a transfer code for the given email and binds to a view model resolved from the
 * service locator. On appearing it sets its title and keeps trying to focus the entry. The button
 * click copies the entry text into the view model and runs its confirm command.
 */
using System;
using System.Threading.Tasks;
using CommonServiceLocator;
using MobileTicket.Forms.Content.ViewModels.UserAccount;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MobileTicket.Forms.Localisation;

namespace MobileTicket.Forms.Content.Views.UserAccount
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UserAccountDataLinkConfirmationCodeView : ContentPage
	{
        private readonly UserAccountDataLinkConfirmationCodeViewModel _vm;

        public UserAccountDataLinkConfirmationCodeView (string email)
		{
            _vm = ServiceLocator.Current.GetInstance<UserAccountDataLinkConfirmationCodeViewModel>();
            _vm.Navigation = Navigation;
            _vm.Email = email;
            BindingContext = _vm;

            InitializeComponent ();
		}

		protected override async void OnAppearing()
		{
			Title = Translations.USERACCOUNTLINKMODEVIEW_TAB;

			base.OnAppearing();

			bool focused = false;
			int maxRetry = 10;
			// Tries at most 10 times, 100 ms apart, so about one second in all.
			while (!focused && maxRetry > 0)
			{
				maxRetry--;
				await Task.Delay(100);

				// The focus call runs on the main thread, so the loop may check the flag before
				// this callback has set it.
				Device.BeginInvokeOnMainThread(() =>
				{
					focused = Entry.Focus();
				});
			}
		}

		protected override void OnDisappearing()
		{
			Title = Translations.BACK_BUTTON_DEFAULT;
			base.OnDisappearing();
		}

		private void ConfirmTransferButton_Clicked(object sender, EventArgs e)
		{
			// The code is copied in before the command runs, so the command sees the text as it is
			// now.
			_vm.TransferCode = Entry.Text;

			_vm.ConfirmTransferCommand.Execute(null);
		}
    }
}
