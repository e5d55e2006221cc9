/*
 * Shows the user's payment methods on a Xamarin.Forms page bound to a view model resolved from the
 * service locator. The view model is initialized every time the page appears. Tapping delete on a
 * credit card shows a localized confirmation alert, and the view model deletes the card only after
 * the user accepts.
 */
using System;
using CommonServiceLocator;
using MobileTicket.Forms.Content.ViewModels.UserAccount;
using MobileTicket.Forms.Localisation;
using Braverix.MTicket.Shared.Payment;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Content.Views.UserAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserPaymentMethodsView : ContentPage
    {
        #region Members

        private readonly UserPaymentMethodsViewModel _vm;

        #endregion

        #region Constructors

        public UserPaymentMethodsView()
        {
            Title = Translations.USERACCOUNTPAYMENTMODEVIEW_TAB;

            InitializeComponent();

            _vm = ServiceLocator.Current.GetInstance<UserPaymentMethodsViewModel>();
            // The page's Navigation is passed to the view model before it becomes the
            // BindingContext.
            _vm.Navigation = Navigation;
            BindingContext = _vm;
        }

        #endregion

        #region Methods

        protected override void OnAppearing()
        {
            // This runs on every appearance, not only the first, and before the base handler.
            _vm.OnInitialize();
            base.OnAppearing();
        }

        private async void DeleteButton_OnClicked(object sender, EventArgs e)
        {
            // Nothing happens unless the event is a tap whose parameter is a CreditCard.
            if (e is TappedEventArgs args && args.Parameter is CreditCard card)
            {
                // DisplayAlert returns true only for the accept (yes) button.
                if (await Application.Current.MainPage.DisplayAlert(Translations.USERPAYMENTMETHODSVIEW_COMFIRMDELETION_TITLE,
                    Translations.USERPAYMENTMETHODSVIEW_COMFIRMDELETION_MESSAGE,
                    Translations.USERPAYMENTMETHODSVIEW_COMFIRMDELETION_YES,
                    Translations.USERPAYMENTMETHODSVIEW_COMFIRMDELETION_NO))
                {
                    await _vm.Delete(card);
                }
            }
        }

        #endregion
    }
}
