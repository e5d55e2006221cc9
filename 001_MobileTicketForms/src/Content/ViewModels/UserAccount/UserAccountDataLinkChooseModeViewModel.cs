/*
 * Lets the user choose what happens with the address in Email: create a new account for it or
 * transfer an existing one. Each choice first asks for confirmation in an alert and does nothing
 * on No. Creating calls ConfirmMail and expects the account state to become MailValidationPending;
 * it then returns to the root page, broadcasts UserAccountUpdated and tells the user to confirm
 * the mail. Transferring requests a transfer and pushes the confirmation-code page for the same
 * address. ReturnCommand goes back to the root page.
 */
using MobileTicket.Forms.Content.Views.UserAccount;
using MobileTicket.Forms.Infrastructure.CustomException;
using MobileTicket.Forms.Localisation;
using MobileTicket.Forms.Messages;
using MobileTicket.Forms.Services;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace MobileTicket.Forms.Content.ViewModels.UserAccount
{
    public class UserAccountDataLinkChooseModeViewModel
    {
        private readonly ILoadingPageService _loadingPageService;
        private readonly IAccountService _accountService;
        private readonly IProvideUserAccount _userAccountProvider;
        private readonly IErrorModalService _errorModalService;

        /// <summary>
        /// Must be set before either command runs; it is passed unchanged to the service calls and
        /// to the confirmation-code page.
        /// </summary>
        public string Email { get; set; }

        public ICommand CreateNewAccountCommand { get; }
        public ICommand TransferAccountCommand { get; }
        public ICommand ReturnCommand { get; }

        public Xamarin.Forms.INavigation Navigation { get; internal set; }

        public UserAccountDataLinkChooseModeViewModel(ILoadingPageService loadingPageService, IAccountService accountService, IProvideUserAccount userAccountProvider, IErrorModalService errorModalService)
        {
            _loadingPageService = loadingPageService;
            _accountService = accountService;
            _userAccountProvider = userAccountProvider;
            _errorModalService = errorModalService;

            CreateNewAccountCommand = new Command(async () =>
            {
                await CreateNewAccount();
            });

            TransferAccountCommand = new Command(async () =>
            {
                await TransferAccount();
            });

            ReturnCommand = new Command(async () =>
            {
                await Application.Current.MainPage.Navigation.PopToRootAsync();
            });
        }

        private async Task CreateNewAccount()
        {
            var resp = await Application.Current.MainPage.DisplayAlert(Translations.USERACCOUNTDATALINKCHOOSEMODEVIEWMODEL_NEWACCOUNTMODAL_TITLE, Translations.USERACCOUNTDATALINKCHOOSEMODEVIEWMODEL_NEWACCOUNTMODAL_MESSAGE, Translations.USERACCOUNTDATALINKCHOOSEMODEVIEWMODEL_NEWACCOUNTMODAL_YES, Translations.USERACCOUNTDATALINKCHOOSEMODEVIEWMODEL_NEWACCOUNTMODAL_NO);

            if (resp)
            {
                try
                {
                    await _accountService.ConfirmMail(Email, true, CancellationToken.None);
                    var userAccountState = await _userAccountProvider.GetUserAccountState();

                    // Success is judged by the account state read back after ConfirmMail, not by
                    // the call completing.
                    if (userAccountState.State == AccountState.MailValidationPending)
                    {
                        // Pops to root, then broadcasts the update, then shows the alert, so the
                        // message appears only after the navigation has finished.
                        await Application.Current.MainPage.Navigation.PopToRootAsync();
                        MessagingCenter.Send(Application.Current, AppMessage.UserAccountUpdated);
                        await Application.Current.MainPage.DisplayAlert(Translations.USERACCOUNTDATALINKMAILVIEWMODEL_CONFIRMMAIL_TITLE, Translations.USERACCOUNTDATALINKMAILVIEWMODEL_CONFIRMMAIL_MESSAGE, Translations.USERACCOUNTDATALINKMAILVIEWMODEL_CONFIRMMAIL_OK);
                    }
                    else
                    {
                        // Any other state is turned into an exception so that it ends in the same
                        // connection error as a failed call.
                        throw new Exception();
                    }
                }
                catch (Exception)
                {
                    // Covers failures from ConfirmMail, from GetUserAccountState and the state
                    // check above alike.
                    _errorModalService.DisplayError(Translations.GLOBAL_ERRORMODAL_UNABLECONNECT, this);
                }
            }
        }

        /// <summary>
        /// A BusinessException shows its own message; any other exception shows the connection
        /// error. The finally block always hides the loading page.
        /// </summary>
        private async Task TransferAccount()
        {
            var resp = await Application.Current.MainPage.DisplayAlert(Translations.USERACCOUNTDATALINKCHOOSEMODEVIEWMODEL_TRANSFERACCOUNTMODAL_TITLE, Translations.USERACCOUNTDATALINKCHOOSEMODEVIEWMODEL_TRANSFERACCOUNTMODAL_MESSAGE, Translations.USERACCOUNTDATALINKCHOOSEMODEVIEWMODEL_TRANSFERACCOUNTMODAL_YES, Translations.USERACCOUNTDATALINKCHOOSEMODEVIEWMODEL_TRANSFERACCOUNTMODAL_NO);

            if (resp)
            {
                try
                {
                    Device.BeginInvokeOnMainThread(() => _loadingPageService.ShowLoadingPage());
                    await _accountService.RequestTransfer(Email, CancellationToken.None);
                    // Reached only when RequestTransfer completes without throwing; the same Email
                    // is handed to the confirmation-code page.
                    await Application.Current.MainPage.Navigation.PushAsync(new UserAccountDataLinkConfirmationCodeView(Email));
                }
                catch (BusinessException e)
                {
                    _errorModalService.DisplayError(e.Message, this);
                    // A business error also returns to the root page, while other errors leave the
                    // user on this page.
                    await Application.Current.MainPage.Navigation.PopToRootAsync();
                }
                catch (Exception)
                {
                    _errorModalService.DisplayError(Translations.GLOBAL_ERRORMODAL_UNABLECONNECT, this);
                }
                finally
                {
                    Device.BeginInvokeOnMainThread(() => _loadingPageService.HideLoadingPage());
                }
            }
        }
    }
}
