/*
 * Drives the screen that links the user account to an e-mail address and, when the account state
 * is TransferValidationPending, confirms a transfer code. Four visibility flags choose which panel
 * is shown: DisplayLinkMethods, DisplayEntryMail, DisplayMailRegistered and
 * DisplayTransferConfirmation. The commands bound to the buttons are swapped as the user moves
 * between panels. After each server call, DisplayCurrentUserAccountState reads the stored account
 * state and sets the flags, commands and status message to match it. When a transfer is validated,
 * DeleteAllCaches wipes local storage and files, keeps the authentication and user-account
 * records, and refreshes the cached data providers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using MobileTicket.Forms.Annotations;
using MobileTicket.Forms.Configuration;
using MobileTicket.Forms.ExtensionMethods;
using MobileTicket.Forms.Localisation;
using MobileTicket.Forms.Services;
using MobileTicket.Forms.Services.SecureStorage;
using MobileTicket.Forms.Services.Transport;
using Stripe;
using Xamarin.Forms;

namespace MobileTicket.Forms.Content.ViewModels.UserAccount
{
    public class UserAccountLinkViewModel : INotifyPropertyChanged
    {
        private readonly IAccountService _accountService;
        private readonly ILoadingPageService _loadingPageService;
        private readonly IProvideContracts _contractsProvider;
        private readonly IProvideActivations _activationsProvider;
        private readonly IProvideTransactionHistory _transactionHistoryProvider;
        private readonly IProvideVehicles _vehicleProvider;
        private readonly IProvideProductConfigurationVersion _productConfigurationVersionProvider;
        private readonly IProvideBikeRentalTicketActivations _bikeRentalTicketActivationsProvider;
        private readonly ITransportStationProvider _transportStationProvider;
        private readonly IErrorModalService _errorModalService;
        private readonly IProvideUserAccount _userAccountProvider;

        private string _email;
        private string _registeredMail;
        private string _registerMailMessage;
        /// <summary>
        /// Maps each account state to the status text shown under the registered address.
        /// NoMailRegistered maps to an empty string, and TransferValidated reuses the
        /// mail-validated text. Every state that DisplayCurrentUserAccountState can reach needs an
        /// entry here, because the lookup there uses the indexer, which throws KeyNotFoundException
        /// for a missing key.
        /// </summary>
        private readonly Dictionary<AccountState, string> _stateMessages;
        private string _transferCode;
        private bool _displayEntryMail;
        private ICommand _returnCommand;
        private ICommand _confirmEmailCommand;
        private ICommand _updateMailAddressCommand;
        private bool _displayTransferConfirmation;
        /// <summary>
        /// Starts true so the panel for choosing a link method is the first one visible.
        /// </summary>
        private bool _displayLinkMethods = true;
        private bool _displayMailRegistered;
        private bool _codeInvalid;
        private readonly ISecureStorageService<SecureStorageKeys.AuthenticationData> _secureStorageAuthService;


        public ICommand ReturnCommand
        {
            get => _returnCommand;
            set
            {
                if (Equals(value, _returnCommand)) return;
                _returnCommand = value;
                OnPropertyChanged();
            }
        }

        public bool DisplayLinkMethods
        {
            get => _displayLinkMethods;
            set
            {
                if (value == _displayLinkMethods) return;
                _displayLinkMethods = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set once in the constructor; the other button commands are replaced as the flow
        /// advances, so their properties raise change notifications.
        /// </summary>
        public ICommand DisplayLinkMailMethodCommand { get; }

        public bool DisplayEntryMail
        {
            get => _displayEntryMail;
            set
            {
                if (value == _displayEntryMail) return;
                _displayEntryMail = value;
                OnPropertyChanged();
            }
        }

        public string Email
        {
            get => _email;
            set
            {
                if (value == _email) return;
                _email = value;
                OnPropertyChanged();
            }
        }

        public ICommand ConfirmEmailCommand
        {
            get => _confirmEmailCommand;
            set
            {
                if (Equals(value, _confirmEmailCommand)) return;
                _confirmEmailCommand = value;
                OnPropertyChanged();
            }
        }

        public bool DisplayMailRegistered
        {
            get => _displayMailRegistered;
            set
            {
                if (value == _displayMailRegistered) return;
                _displayMailRegistered = value;
                OnPropertyChanged();
            }
        }

        public string RegisteredMail
        {
            get => _registeredMail;
            set
            {
                if (value == _registeredMail) return;
                _registeredMail = value;
                OnPropertyChanged();
            }
        }

        public string RegisterMailMessage
        {
            get => _registerMailMessage;
            set
            {
                if (value == _registerMailMessage) return;
                _registerMailMessage = value;
                OnPropertyChanged();
            }
        }

        public ICommand UpdateMailAddressCommand
        {
            get => _updateMailAddressCommand;
            set
            {
                if (Equals(value, _updateMailAddressCommand)) return;
                _updateMailAddressCommand = value;
                OnPropertyChanged();
            }
        }

        public bool DisplayTransferConfirmation
        {
            get => _displayTransferConfirmation;
            set
            {
                if (value == _displayTransferConfirmation) return;
                _displayTransferConfirmation = value;
                OnPropertyChanged();
            }
        }

        public string TransferCode
        {
            get => _transferCode;
            set
            {
                if (value == _transferCode) return;
                _transferCode = value;
                OnPropertyChanged();
            }
        }

        public ICommand ConfirmTransferCommand { get; set; }

        public bool CodeInvalid
        {
            get => _codeInvalid;
            set
            {
                if (value == _codeInvalid) return;
                _codeInvalid = value;
                OnPropertyChanged();
            }
        }

        public UserAccountLinkViewModel(IAccountService accountService,
            IProvideUserAccount userAccountProvider,
            ILoadingPageService loadingPageService,
            IProvideContracts contractsProvider,
            IProvideActivations activationsProvider,
            IProvideTransactionHistory transactionHistoryProvider,
            IProvideVehicles vehicleProvider,
            IProvideProductConfigurationVersion productConfigurationVersionProvider,
            IProvideBikeRentalTicketActivations bikeRentalTicketActivationsProvider,
            ITransportStationProvider transportStationProvider,
            IErrorModalService errorModalService,
            ISecureStorageService<SecureStorageKeys.AuthenticationData> secureStorageAuthService)
        {
            // The screen starts on the method choice. ConfirmEmailCommand, ReturnCommand and
            // UpdateMailAddressCommand stay null until LinkWithMailMethod or
            // DisplayCurrentUserAccountState assigns them.
            DisplayLinkMethods = true;
            DisplayLinkMailMethodCommand = new Command(LinkWithMailMethod);

            DisplayEntryMail = false;

            CodeInvalid = false;

            _accountService = accountService;
            _loadingPageService = loadingPageService;
            _contractsProvider = contractsProvider;
            _activationsProvider = activationsProvider;
            _transactionHistoryProvider = transactionHistoryProvider;
            _vehicleProvider = vehicleProvider;
            _productConfigurationVersionProvider = productConfigurationVersionProvider;
            _bikeRentalTicketActivationsProvider = bikeRentalTicketActivationsProvider;
            _transportStationProvider = transportStationProvider;
            _errorModalService = errorModalService;
            _secureStorageAuthService = secureStorageAuthService;
            _userAccountProvider = userAccountProvider;

            // Bound here already, so the confirm-transfer button has a command even before
            // DisplayCurrentUserAccountState reaches the TransferValidationPending branch.
            ConfirmTransferCommand = new Command(async () => await ConfirmTransfer());

            _stateMessages = new Dictionary<AccountState, string>
            {
                {AccountState.MailValidated, Translations.USERACCOUNTLINKVIEW_EMAILACCOUNTSTATE_MAILVALIDATED},
                {AccountState.TransferValidationPending, Translations.USERACCOUNTLINKVIEW_EMAILACCOUNTSTATE_TRANSFERVALIDATIONPENDING},
                {AccountState.MailValidationPending, Translations.USERACCOUNTLINKVIEW_EMAILACCOUNTSTATE_MAILVALIDATIONPENDING},
                {AccountState.NoMailRegistered, string.Empty},
                {AccountState.TransferValidated, Translations.USERACCOUNTLINKVIEW_EMAILACCOUNTSTATE_MAILVALIDATED}
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Puts every panel back to the initial method choice, clears the shown address, message
        /// and invalid-code flag, and then asks the server for the account state. That request is
        /// started without being awaited, so its result is not used here.
        /// </summary>
        private void Reset()
        {
            DisplayLinkMethods = true;
            DisplayEntryMail = false;
            DisplayEntryMail = false;
            DisplayMailRegistered = false;
            DisplayTransferConfirmation = false;
            RegisterMailMessage = null;
            RegisteredMail = null;
            CodeInvalid = false;

            try
            {
                _userAccountProvider.GetUserAccountStateFromServer(CancellationToken.None);
            }
            catch (System.Net.NetworkInformation.NetworkInformationException)
            {

            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Switches to the e-mail entry panel and binds the confirm and back buttons. The back
        /// command restores the method choice and empties the typed address, so the next time the
        /// entry opens it starts blank.
        /// </summary>
        private void LinkWithMailMethod()
        {
            DisplayLinkMethods = false;
            DisplayEntryMail = true;

            DisplayMailRegistered = false;

            DisplayTransferConfirmation = false;

            ConfirmEmailCommand = new Command(async () => await ConfirmEmail());
            ReturnCommand = new Command(() =>
            {
                DisplayEntryMail = false;
                DisplayLinkMethods = true;
                Email = string.Empty;
            });
        }

        /// <summary>
        /// Sends the typed address to the server, then redraws the screen from the resulting
        /// account state. Any failure in either call, including a failed cache refresh, shows the
        /// connection error modal. Because the exception is caught above the hide call, the loading
        /// page is hidden after both success and failure.
        /// </summary>
        private async Task ConfirmEmail()
        {
           
            Device.BeginInvokeOnMainThread(() => { _loadingPageService.ShowLoadingPage(); });

            try
            {
                await _accountService.ConfirmMail(Email, false, CancellationToken.None);

                await DisplayCurrentUserAccountState();                
            }
            catch (Exception)
            {
                _errorModalService.DisplayError(Translations.GLOBAL_ERRORMODAL_UNABLECONNECT, this);
            }
            

            Device.BeginInvokeOnMainThread(() => { _loadingPageService.HideLoadingPage(); });
        }

        /// <summary>
        /// Sends the address together with the entered code.
        /// </summary>
        private async Task ConfirmTransfer()
        {

            Device.BeginInvokeOnMainThread(() => { _loadingPageService.ShowLoadingPage(); });
            try
            {
                bool isValid = await _accountService.ConfirmTransfer(Email, TransferCode, CancellationToken.None);

                // A false result from the server sets CodeInvalid, and the screen is then redrawn
                // from the current state in both cases.
                CodeInvalid = !isValid;

                await DisplayCurrentUserAccountState();         
            }
            catch (Exception)
            {
                _errorModalService.DisplayError(Translations.GLOBAL_ERRORMODAL_UNABLECONNECT, this);
            }
            

            Device.BeginInvokeOnMainThread(() => { _loadingPageService.HideLoadingPage(); });
        }

        /// <summary>
        /// Reads the account state stored on the device and sets up the panels for it. For
        /// MailValidationPending and MailValidated, the state is fetched again from the server
        /// after the flags are set. For TransferValidationPending and TransferValidated, the stored
        /// state is used as it was read.
        /// </summary>
        public async Task DisplayCurrentUserAccountState()
        {
            var account = await _userAccountProvider.GetUserAccountState();

            switch (account?.State)
            {
                // There is no stored account, or no mail registered yet. The state is fetched from
                // the server and Reset returns the screen to the method choice; Reset itself then
                // requests the state from the server a second time.
                case null:
                case AccountState.NoMailRegistered:
                    account = await _userAccountProvider.GetUserAccountStateFromServer(CancellationToken.None);
                    Reset();

                    break;
                case AccountState.MailValidationPending:
                case AccountState.MailValidated:

                    DisplayLinkMethods = false;
                    DisplayEntryMail = false;
                    DisplayMailRegistered = true;
                    
                    // Both buttons reopen the e-mail entry panel so the user can enter a different
                    // address.
                    ReturnCommand = new Command(LinkWithMailMethod);
                    UpdateMailAddressCommand = new Command(LinkWithMailMethod);

                    account = await _userAccountProvider.GetUserAccountStateFromServer(CancellationToken.None);

                    break;
                // Shows the transfer-code panel; the back button goes through Reset.
                case AccountState.TransferValidationPending:
                    DisplayLinkMethods = false;
                    DisplayEntryMail = false;
                    DisplayMailRegistered = false;

                    DisplayTransferConfirmation = true;

                    ReturnCommand = new Command(Reset);

                    ConfirmTransferCommand = new Command(async () => await ConfirmTransfer());

                    break;
                // The transfer is done. The screen shows the registered address, and all local
                // caches are cleared so that the providers reload their data.
                case AccountState.TransferValidated:
                    DisplayLinkMethods = false;
                    DisplayEntryMail = false;
                    DisplayMailRegistered = true;
                    DisplayTransferConfirmation = false;

                    ReturnCommand = new Command(Reset);
                    
                    await DeleteAllCaches();

                    break;
            }

            // The address and the message come from whichever account object the branch ended
            // with. For MailValidated, for example, that is the server's answer, whose state can
            // differ from the one that chose the branch.
            RegisteredMail = account.MailAddress;

            RegisterMailMessage = _stateMessages[account.State];
        }

        /// <summary>
        /// Local state is rebuilt in a fixed order: take copies, wipe, write the copies back, then
        /// refresh each provider.
        /// </summary>
        public async Task DeleteAllCaches()
        {
            // Important: before deleting all cache, make a local copy of all the stored data
            SecureStorageKeys.AuthenticationData authenticationData =
                await _secureStorageAuthService.GetDataAsync();

            // Read through a string extension keyed by the user-account storage key; the same key
            // is used to write the record back below.
            SecureStorageKeys.UserAccountData userAccountData =
                await "MTICKET:USER_ACCOUNT".GetDataAsync<SecureStorageKeys.UserAccountData>();

            // Removes every SecureStorage entry of the app, not only this account's keys; only the
            // two copies taken above and the started flag are written back.
            Xamarin.Essentials.SecureStorage.RemoveAll();
            Configuration.FilePaths.ClearFiles();
            // Note: storing under SecureStorage facilitate flow to ensure we keep the boolean value that will be retrieved on next app launch
            await Xamarin.Essentials.SecureStorage.SetAsync("APP:ALREADY_STARTED",
                true.ToString());

            // The copies are written back before any provider refresh starts.
            await _secureStorageAuthService.SetDataAsync(authenticationData);
            await "MTICKET:USER_ACCOUNT".SetDataAsync<SecureStorageKeys.UserAccountData>(userAccountData);

            // Each refresh is awaited in turn, so a failure stops the later ones and propagates to
            // the caller. From ConfirmEmail or ConfirmTransfer, that failure shows the connection
            // error modal.
            await _productConfigurationVersionProvider.RefreshAsync(true, CancellationToken.None, false);
            await _transportStationProvider.RefreshAsync(true, CancellationToken.None, false);
            await _contractsProvider.RefreshAsync(true, CancellationToken.None, false);
            await _vehicleProvider.RefreshAsync(true, CancellationToken.None, false);
            await _bikeRentalTicketActivationsProvider.RefreshAsync(CancellationToken.None, false);
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
