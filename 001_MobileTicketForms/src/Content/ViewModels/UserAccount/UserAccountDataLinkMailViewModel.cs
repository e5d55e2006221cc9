/*
 * Collects an e-mail address for linking the user account, checks it as it is typed, and on
 * confirmation drives the account service through mail confirmation and, where needed, an account
 * transfer. The Email setter recomputes IsFormValid on every real change. ConfirmEmail sends the
 * lowercased address, rereads the account state and picks the next page from that state.
 * TransferAccount is reached only when the mail is already validated and no activations, contracts
 * or vehicles are held. Both methods wrap their work in the shared loading page and report
 * failures through the error modal service.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using MobileTicket.Forms.Infrastructure.CustomException;
using MobileTicket.Forms.Localisation;
using MobileTicket.Forms.Services;
using MobileTicket.Forms.Content.Views.UserAccount;
using MobileTicket.Forms.Annotations;
using MobileTicket.Forms.Messages;
using Xamarin.Forms;

namespace MobileTicket.Forms.Content.ViewModels.UserAccount
{
    [SuppressMessage("ReSharper", "InconsistentlySynchronizedField")]
    [SuppressMessage("ReSharper", "ExplicitCallerInfoArgument")]
    [SuppressMessage("ReSharper", "ExplicitCallerInfoArgument")]
    public class UserAccountDataLinkMailViewModel : INotifyPropertyChanged
    {
        private readonly IAccountService _accountService;
        private readonly IProvideUserAccount _userAccountProvider;
        private readonly ILoadingPageService _loadingPageService;
        private readonly IErrorModalService _errorModalService;

        private string _email;
        private ICommand _confirmEmailCommand;
        private ICommand _returnCommand;
        /// <summary>
        /// Starts false, so the form counts as invalid until a first address has been entered.
        /// </summary>
        private bool isFormValid = false;
        /// <summary>
        /// These three stores are read only by HasLocalValues, to choose between the choose-mode
        /// page and a direct transfer.
        /// </summary>
        private readonly IProvideActivations _provideActivations;
        private readonly IProvideContracts _provideContracts;
        private readonly IProvideVehicles _provideVehicles;

        public string Email
        {
            get { return _email; }
            set
            {
                if (value == _email)
                    return;

                _email = value;
                OnPropertyChanged();
                // Validity is recomputed only when the address changes, because the equality check
                // above returns first. IsFormValid raises its own notification only when the
                // result flips.
                IsFormValid = IsEmailValid(_email);
            }
        }

        public bool IsFormValid
        {
            get { return isFormValid; }
            set
            {
                if (isFormValid == value)
                {
                    return;
                }

                isFormValid = value;
                OnPropertyChanged();
            }
        }

        public bool IsEmailValid(string emailaddress)
        {
            var regex = new Regex(@"^(?!\.)(""([^""\r\\]|\\[""\r\\])*""|([-a-z0-9!#$%&'*+/=?^_`{|}~]|(?<!\.)\.)*)(?<!\.)@[a-z0-9][\w\.-]*[a-z0-9]\.[a-z][a-z\.]*[a-z]$", RegexOptions.IgnoreCase);
            return regex.IsMatch(emailaddress);
        }

        public ICommand ConfirmEmailCommand
        {
            get { return _confirmEmailCommand; }
            set
            {
                if (Equals(value, _confirmEmailCommand))
                    return;

                _confirmEmailCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand ReturnCommand
        {
            get { return _returnCommand; }
            set
            {
                if (Equals(value, _returnCommand))
                    return;

                _returnCommand = value;
                OnPropertyChanged();
            }
        }

        public INavigation Navigation { get; internal set; }

        public UserAccountDataLinkMailViewModel(
            IAccountService accountService,
            IProvideUserAccount userAccountProvider,
            ILoadingPageService loadingPageService,
            IErrorModalService errorModalService,
            IProvideActivations provideActivations,
            IProvideContracts provideContracts,
            IProvideVehicles provideVehicles)
        {
            _accountService = accountService;
            _userAccountProvider = userAccountProvider;
            _loadingPageService = loadingPageService;
            _errorModalService = errorModalService;
            _provideActivations = provideActivations;
            _provideContracts = provideContracts;
            _provideVehicles = provideVehicles;

            ConfirmEmailCommand = new Command( async () => await ConfirmEmail());
            // Returning pops the page from the application's main page, not through the Navigation
            // property.
            ReturnCommand = new Command(async () => await Application.Current.MainPage.Navigation.PopAsync(true));
        }

        /// <summary>
        /// The loading page is hidden at the end rather than in a finally block. This still runs
        /// after a failure, because the catch below takes every exception type.
        /// </summary>
        private async Task ConfirmEmail()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _loadingPageService.ShowLoadingPage();
            });

            try
            {
                // Only this request lowercases the address. The state is then read back through
                // the account provider to decide the next step.
                await _accountService.ConfirmMail(Email.ToLowerInvariant());

                var userAccountData = await _userAccountProvider.GetUserAccountState();
                switch (userAccountData.State)
                {
                    // Validation is pending, so this page is left. UserAccountUpdated is broadcast
                    // so that UserAccountDataViewModel refreshes and starts polling, and then the
                    // user is told to check the mail.
                    case AccountState.MailValidationPending:
                        await Application.Current.MainPage.Navigation.PopAsync(true);
                        MessagingCenter.Send(Application.Current, AppMessage.UserAccountUpdated);
                        await Application.Current.MainPage.DisplayAlert(
                            Translations.USERACCOUNTDATALINKMAILVIEWMODEL_CONFIRMMAIL_TITLE,
                            Translations.USERACCOUNTDATALINKMAILVIEWMODEL_CONFIRMMAIL_MESSAGE,
                            Translations.USERACCOUNTDATALINKMAILVIEWMODEL_CONFIRMMAIL_OK);
                        break;
                    // Already validated: with any local activations, contracts or vehicles, the
                    // user goes to the choose-mode page. With none, the transfer is requested at
                    // once. Any other state leads to no navigation.
                    case AccountState.MailValidated:
                        if(this.HasLocalValues())
                        {
                            await Application.Current.MainPage.Navigation.PushAsync(new UserAccountDataLinkChooseModeView(Email));
                        }
                        else
                        {
                            await this.TransferAccount();
                        }
                        break;
                }
            }
            catch (Exception)
            {
                // Any failure is reported as a connection error, including one from navigation,
                // the alert or the transfer step.
                _errorModalService.DisplayError(Translations.GLOBAL_ERRORMODAL_UNABLECONNECT, this);
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                _loadingPageService.HideLoadingPage();
            });
        }

        private bool HasLocalValues()
        {
            // A store that returns null counts as empty through the ?. and == true comparison. The
            // first non-empty store short-circuits the rest.
            return this._provideActivations.Get()?.Any() == true 
                || this._provideContracts.Get()?.Any() == true
                || this._provideVehicles.Get()?.Any() == true;
        }

        /// <summary>
        /// Shows the loading page again although ConfirmEmail already did, and the finally block
        /// hides it. ConfirmEmail then hides it once more after this returns.
        /// </summary>
        private async Task TransferAccount()
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    _loadingPageService.ShowLoadingPage();
                });
                await _accountService.RequestTransfer(Email);
                await Application.Current.MainPage.Navigation.PushAsync(new UserAccountDataLinkConfirmationCodeView(Email));
            }
            catch (BusinessException ex)
            {
                // A BusinessException has its own message shown and sends the user back to the
                // root page. Other failures keep the user on the current page with a generic
                // connection error.
                _errorModalService.DisplayError(ex.Message, this);
                await Application.Current.MainPage.Navigation.PopToRootAsync(true);
            }
            catch (Exception)
            {
                _errorModalService.DisplayError(Translations.GLOBAL_ERRORMODAL_UNABLECONNECT, this);
            }
            finally
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    _loadingPageService.HideLoadingPage();
                });
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
