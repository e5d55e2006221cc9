/*
 * Shows the customer key, the registered e-mail and a state message for the user account, and
 * keeps them current while a mail or transfer validation is pending.
 * DisplayCurrentUserAccountState is the entry point: for a pending state it starts a 15-second
 * timer whose ticks call CheckState, and otherwise it reads the server state once. CheckState
 * stops the timer as soon as the server reports a state that is not pending, and it may move on to
 * the resident request page. Both the UserAccountUpdated message and a successful account removal
 * run DisplayCurrentUserAccountState again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Threading.Tasks;
using System.Windows.Input;
using MobileTicket.Forms.Annotations;
using Microsoft.AppCenter.Crashes;
using MobileTicket.Forms.Content.Views.UserAccount;
using MobileTicket.Forms.Content.Views.UserAccount.ResidentRequest;
using MobileTicket.Forms.Localisation;
using MobileTicket.Forms.Messages;
using MobileTicket.Forms.Services;
using Xamarin.Forms;

namespace MobileTicket.Forms.Content.ViewModels.UserAccount
{
    [SuppressMessage("ReSharper", "InconsistentlySynchronizedField")]
    [SuppressMessage("ReSharper", "ExplicitCallerInfoArgument")]
    [SuppressMessage("ReSharper", "ExplicitCallerInfoArgument")]
    public class UserAccountDataViewModel : INotifyPropertyChanged
    {
        private readonly IAccountService _accountService;
        private readonly ILoadingPageService _loadingPageService;
        private readonly IProvideUserAccount _userAccountProvider;
        private readonly IErrorModalService _errorModalService;
        private string _customerKey;
        private string _registeredMail;
        private string _registerMailMessage;
        /// <summary>
        /// Gives the display text for each listed state. NoMailRegistered shows nothing, and
        /// TransferValidated reuses the mail-validated text. A state missing from this map makes
        /// the indexer throw KeyNotFoundException, which the callers' catch blocks absorb.
        /// </summary>
        private readonly Dictionary<AccountState, string> _stateMessages;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so during polling CheckState
        /// and its property updates run off the main thread.
        /// </summary>
        private readonly Timer _timer;
        /// <summary>
        /// True only while the server reports TransferValidationPending, so the user can reopen the
        /// code entry page.
        /// </summary>
        private bool _displayCodeEntryButton;

        public string CustomerKey
        {
            get => _customerKey;
            set
            {
                if (value == _customerKey)
                    return;
                _customerKey = value;
                OnPropertyChanged();
            }
        }

        public string RegisteredMail
        {
            get => _registeredMail;
            set
            {
                if (value == _registeredMail)
                    return;
                _registeredMail = value;
                OnPropertyChanged(nameof(RegisteredMail));
            }
        }

        public string RegisterMailMessage
        {
            get => _registerMailMessage;
            set
            {
                if (value == _registerMailMessage)
                    return;
                _registerMailMessage = value;
                OnPropertyChanged(nameof(RegisterMailMessage));
            }
        }

        public bool DisplayCodeEntryButton
        {
            get => _displayCodeEntryButton;
            set
            {
                if (value == _displayCodeEntryButton)
                    return;
                _displayCodeEntryButton = value;
                OnPropertyChanged(nameof(DisplayCodeEntryButton));
            }
        }

        public ICommand RemoveAccountCommand { get; }
        public ICommand RegisterEmailCommand { get; set; }
        public ICommand EnterTransferCodeCommand { get; set; }

        /// <summary>
        /// When set, reaching a validated state in CheckState replaces the current pages with the
        /// resident request page.
        /// </summary>
        public bool FromProfileRequest { get; internal set; }

        public INavigation Navigation { get; internal set; }

        public UserAccountDataViewModel(IAccountService accountService,
            ILoadingPageService loadingPageService,
            IProvideUserAccount userAccountProvider,
            IErrorModalService errorModalService)
        {
            _accountService = accountService;
            _loadingPageService = loadingPageService;
            _userAccountProvider = userAccountProvider;
            _errorModalService = errorModalService;

            RemoveAccountCommand = new Command(async () => await RemoveAccount());
            RegisterEmailCommand = new Command(async () => await Application.Current.MainPage.Navigation.PushAsync(new UserAccountDataLinkMailView(), true));
            // The code entry page gets RegisteredMail as it stands when the command runs, so a
            // state load must have filled it first.
            EnterTransferCodeCommand = new Command(async () => await Application.Current.MainPage.Navigation.PushAsync(new UserAccountDataLinkConfirmationCodeView(RegisteredMail), true));
            DisplayCodeEntryButton = false;

            _stateMessages = new Dictionary<AccountState, string>
            {
                {AccountState.MailValidated, Translations.USERACCOUNTLINKVIEW_EMAILACCOUNTSTATE_MAILVALIDATED},
                {AccountState.TransferValidationPending, Translations.USERACCOUNTLINKVIEW_EMAILACCOUNTSTATE_TRANSFERVALIDATIONPENDING},
                {AccountState.MailValidationPending, Translations.USERACCOUNTLINKVIEW_EMAILACCOUNTSTATE_MAILVALIDATIONPENDING},
                {AccountState.NoMailRegistered, string.Empty},
                {AccountState.TransferValidated, Translations.USERACCOUNTLINKVIEW_EMAILACCOUNTSTATE_MAILVALIDATED},
            };
            // Refreshes when UserAccountDataLinkMailViewModel reports a pending mail validation,
            // and that refresh starts polling.
            MessagingCenter.Subscribe<Application>(this, AppMessage.UserAccountUpdated,
                async _ => await DisplayCurrentUserAccountState());

            _timer = new Timer
            {
                Interval = TimeSpan.FromSeconds(15).TotalMilliseconds
            };
            _timer.Elapsed += _timer_Elapsed;
        }

        /// <summary>
        /// The finalizer only stops the timer. A running timer holds a reference to this instance,
        /// so the page stops it (CleanTimer) when it disappears.
        /// </summary>
        ~UserAccountDataViewModel()
        {
            _timer?.Stop();
        }

        /// <summary>
        /// Asks for confirmation first, and a cancel does nothing. On success the loading page is
        /// hidden and the success alert is queued on the main thread before the state is reread.
        /// The finally block hides the loading page again on every path.
        /// </summary>
        public async Task RemoveAccount()
        {
            var isOk = await Application.Current.MainPage.DisplayAlert(Translations.USERACCOUNTREMOVEVIEWMODEL_CONFIRM_TITLE, Translations.USERACCOUNTREMOVEVIEWMODEL_CONFIRM_MESSAGE, Translations.USERACCOUNTREMOVEVIEWMODEL_CONFIRM_YES, Translations.USERACCOUNTREMOVEVIEWMODEL_CONFIRM_CANCEL);
            if (isOk)
            {
                try
                {
                    Device.BeginInvokeOnMainThread(_loadingPageService.ShowLoadingPage);
                    await _accountService.RemoveAccount();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        _loadingPageService.HideLoadingPage();
                        Application.Current.MainPage.DisplayAlert(Translations.USERACCOUNTREMOVEVIEWMODEL_SUCCESS_TITLE, Translations.USERACCOUNTREMOVEVIEWMODEL_SUCCESS_MESSAGE, Translations.GLOBAL_ERRORMODAL_RETURN);
                    });
                    await DisplayCurrentUserAccountState();
                }
                catch (NetworkInformationException)
                {
                    await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE, Translations.GLOBAL_ERRORMODAL_UNABLECONNECT, Translations.GLOBAL_ERRORMODAL_RETURN);
                    return;
                }
                catch (Exception)
                {
                    // Any failure other than a network one, including one from the removal call,
                    // gets the removal-failed message.
                    await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE, Translations.USERACCOUNTREMOVEVIEWMODEL_FAIL, Translations.GLOBAL_ERRORMODAL_RETURN);
                    return;
                }
                finally
                {
                    Device.BeginInvokeOnMainThread(_loadingPageService.HideLoadingPage);
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Reads the customer key and then the provider's state. A pending mail or transfer
        /// validation starts polling and runs one CheckState at once, so the screen does not wait
        /// 15 seconds for the first tick. A null or settled state is replaced by a server read,
        /// which fills the display and hides the code button.
        /// </summary>
        public async Task DisplayCurrentUserAccountState()
        {
            try
            {
                CustomerKey = await _accountService.GetUserIdAsync();
                var data = await _userAccountProvider.GetUserAccountState();
                if (data != null && (data.State == AccountState.MailValidationPending || data.State == AccountState.TransferValidationPending))
                {
                    _timer.Start();
                    await CheckState();
                    return;
                }

                data = await _userAccountProvider.GetUserAccountStateFromServer();
                RegisteredMail = data.MailAddress;
                RegisterMailMessage = _stateMessages[data.State];
                DisplayCodeEntryButton = false;
            }
            catch (Exception)
            {
                // Any failure in these steps, including an unmapped state, is shown as a
                // connection error.
                _errorModalService.DisplayError(Translations.GLOBAL_ERRORMODAL_UNABLECONNECT, this);
            }
        }

        /// <summary>
        /// Elapsed needs a void handler, hence async void. CheckState catches every exception
        /// itself, so nothing escapes from here.
        /// </summary>
        private async void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            await CheckState();
        }

        public async Task CheckState()
        {
            try
            {
                var data = await _userAccountProvider.GetUserAccountStateFromServer();

                // The timer stops as soon as the state is no longer pending, so the navigation
                // below is not repeated on later ticks.
                if (data.State != AccountState.MailValidationPending && data.State != AccountState.TransferValidationPending)
                {
                    CleanTimer();
                }

                DisplayCodeEntryButton = data.State == AccountState.TransferValidationPending;

                RegisteredMail = data.MailAddress;
                RegisterMailMessage = _stateMessages[data.State];
                // In the profile request flow, a validated account pops this page and the
                // mail-link page without animation and then opens the resident request page. This
                // runs on the main thread because CheckState may be called from a timer tick.
                if (FromProfileRequest && (data.State == AccountState.MailValidated || data.State == AccountState.TransferValidated))
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        //pop current page
                        await Application.Current.MainPage.Navigation.PopAsync(false);
                        //pop maillink
                        await Application.Current.MainPage.Navigation.PopAsync(false);

                        await Application.Current.MainPage.Navigation.PushAsync(new ResidentRequestView());
                    });
                }
            }
            catch (NetworkInformationException)
            {
            }
            catch (Exception e)
            {
                // Network failures are dropped silently above, so a running timer simply tries
                // again on the next tick. Any other error is only reported to App Center Crashes,
                // and the displayed values stay as they were.
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Setting Enabled to false stops the timer just as Stop() would.
        /// DisplayCurrentUserAccountState starts it again when it next sees a pending state.
        /// </summary>
        public void CleanTimer()
        {
            if (_timer != null)
            {
                _timer.Enabled = false;
            }
        }
    }
}
