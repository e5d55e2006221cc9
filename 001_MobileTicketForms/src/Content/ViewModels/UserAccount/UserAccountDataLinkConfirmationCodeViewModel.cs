/*
 * View model for a screen where the user enters a code to confirm moving account data to this
 * device. The confirm command sends Email and TransferCode to the account service, so both must be
 * set before it runs. On success it wipes local secure storage, files and caches while keeping the
 * authentication data and user account record, refetches remote data, broadcasts an
 * account-updated message, returns to the root page and shows a confirmation alert. A rejected
 * code sets CodeInvalid, which raises PropertyChanged so bound views can show the error.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MobileTicket.Forms.Annotations;
using MobileTicket.Forms.Configuration;
using MobileTicket.Forms.ExtensionMethods;
using MobileTicket.Forms.Infrastructure.CustomException;
using MobileTicket.Forms.Localisation;
using MobileTicket.Forms.Messages;
using MobileTicket.Forms.Services;
using MobileTicket.Forms.Services.SecureStorage;
using MobileTicket.Forms.Services.Transport;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MobileTicket.Forms.Content.ViewModels.UserAccount
{
    public class UserAccountDataLinkConfirmationCodeViewModel : INotifyPropertyChanged
    {
        private readonly ILoadingPageService _loadingPageService;
        private readonly IAccountService _accountService;
        private readonly IProvideProductConfigurationVersion _productConfigurationVersionProvider;
        private readonly IProvideContracts _contractsProvider;
        private readonly IProvideActivations _activationsProvider;
        private readonly IParkingActivationsProvider _parkingActivationsProvider;
        private readonly IProvideTransactionHistory _transactionHistoryProvider;
        private readonly IProvideVehicles _vehiclesProvider;
        private readonly IProviderService _serviceProvider;
        private readonly ITransportStationProvider _transportStationProvider;
        private readonly IErrorModalService _errorModalService;
        private readonly ISecureStorageService<SecureStorageKeys.AuthenticationData> _secureStorageAuthService;
        /// <summary>
        /// Backing field for CodeInvalid; starts false, so no error shows until a code has been
        /// rejected.
        /// </summary>
        private bool _codeInvalid;

        public string TransferCode { get; set; }
        public ICommand ConfirmTransferCommand { get; set; }
        public ICommand ReturnCommand { get; set; }
        public string Email { get; set; }

        public bool CodeInvalid
        {
            get => _codeInvalid;
            set
            {
                // Skipping equal values means PropertyChanged is raised only on a real change, so
                // repeated failures do not re-notify the view.
                if (value == _codeInvalid)
                {
                    return;
                }

                _codeInvalid = value;
                OnPropertyChanged();
            }
        }

        public INavigation Navigation { get; internal set; }

        public UserAccountDataLinkConfirmationCodeViewModel(ILoadingPageService loadingPageService,
            IAccountService accountService,
            IProvideProductConfigurationVersion productConfigurationVersionProvider,
            IProvideContracts contractsProvider,
            IProvideActivations activationsProvider,
            IParkingActivationsProvider parkingActivationsProvider,
            IProvideTransactionHistory transactionHistoryProvider,
            IProvideVehicles vehiclesProvider,
            IProviderService serviceProvider,
            ITransportStationProvider transportStationProvider,
            IErrorModalService errorModalService,
            ISecureStorageService<SecureStorageKeys.AuthenticationData> secureStorageAuthService)
        {
            _loadingPageService = loadingPageService;
            _accountService = accountService;
            _productConfigurationVersionProvider = productConfigurationVersionProvider;
            _contractsProvider = contractsProvider;
            _activationsProvider = activationsProvider;
            _parkingActivationsProvider = parkingActivationsProvider;
            _transactionHistoryProvider = transactionHistoryProvider;
            _vehiclesProvider = vehiclesProvider;
            _serviceProvider = serviceProvider;
            _transportStationProvider = transportStationProvider;
            _errorModalService = errorModalService;
            _secureStorageAuthService = secureStorageAuthService;

            // The command runs the async lambda without awaiting it, so any error has to be
            // handled inside ConfirmTransfer, which catches every Exception type.
            ConfirmTransferCommand = new Command(async () =>
            {
                await ConfirmTransfer();
            });
            
            // Pops the main page's navigation stack back to its root page, leaving the transfer
            // flow without confirming.
            ReturnCommand = new Command(async () =>
            {
                await Application.Current.MainPage.Navigation.PopToRootAsync();
            });
        }


        private async Task ConfirmTransfer()
        {
            // BeginInvokeOnMainThread only queues the call on the UI thread, so the overlay may
            // appear just after the service call has started.
            Device.BeginInvokeOnMainThread(() => _loadingPageService.ShowLoadingPage());

            try
            {
                // A false result means the service rejected the code; no cancellation token is
                // passed, so the call cannot be cut short from here.
                var codeConfirmed = await _accountService.ConfirmTransfer(Email, TransferCode, CancellationToken.None);
                // Example: a result of false sets CodeInvalid to true and skips the success
                // branch, leaving the user on this page to retry.
                CodeInvalid = !codeConfirmed;

                if (!CodeInvalid)
                {
                    // Awaited before the message is sent, so listeners of UserAccountUpdated read
                    // data that has already been refreshed.
                    await DeleteAndRefreshAllCaches();
                    MessagingCenter.Send(Application.Current, AppMessage.UserAccountUpdated);
                    await Application.Current.MainPage.Navigation.PopToRootAsync();

                    // Shown after PopToRootAsync, so the alert appears over the root page.
                    await Application.Current.MainPage.DisplayAlert(
                        Translations.USERACCOUNTDATALINKCONFIRMATIONVIEWMODEL_TRANSFERACCOUNTMODAL_TITLE,
                        Translations.USERACCOUNTDATALINKCONFIRMATIONVIEWMODEL_TRANSFERACCOUNTMODAL_MESSAGE,
                        Translations.USERACCOUNTDATALINKCONFIRMATIONVIEWMODEL_TRANSFERACCOUNTMODAL_YES);
                }
            }
            catch (BusinessException e)
            {
                // Business errors show the service's own message and then leave the flow by
                // popping to the root page.
                _errorModalService.DisplayError(e.Message, this);
                await Application.Current.MainPage.Navigation.PopToRootAsync();
            }
            catch (Exception)
            {
                // Any other failure shows a generic connection message and stays on this page, so
                // the user can try again.
                _errorModalService.DisplayError(Translations.GLOBAL_ERRORMODAL_UNABLECONNECT, this);
            }

            // Reached after success, a rejected code or a caught exception, so the overlay is
            // hidden in each of those cases.
            Device.BeginInvokeOnMainThread(() => _loadingPageService.HideLoadingPage());
        }

        /// <summary>
        /// Saves the data that must survive, wipes all local state, writes back the saved data plus
        /// a transfer timestamp, then refetches remote data one provider at a time.
        /// </summary>
        public async Task DeleteAndRefreshAllCaches()
        {
            // Read existing data
            var authenticationData = await _secureStorageAuthService.GetDataAsync();
            // Both values are read before RemoveAll because that call erases every secure storage
            // entry, including these.
            var account = await SecureStorageExtensions.GetDataAsync<SecureStorageKeys.UserAccountData>("MTICKET:USER_ACCOUNT");

            // Reset caches
            Xamarin.Essentials.SecureStorage.RemoveAll();
            FilePaths.ClearFiles();
            _serviceProvider.ClearAllLocalCaches();
            // This flag is written again straight after the wipe, so it survives the reset.
            await Xamarin.Essentials.SecureStorage.SetAsync("APP:ALREADY_STARTED", bool.TrueString);

            await _secureStorageAuthService.SetDataAsync(authenticationData);
            await SecureStorageExtensions.SetDataAsync("MTICKET:USER_ACCOUNT", account);
            // Stores the transfer time in UTC under the activation update key.
            await SecureStorageExtensions.SetDataAsync("MTICKET:ACTIVATION_UPDATE", new SecureStorageKeys.ActivationsUpdateData{ AccountTransferedAt = DateTime.UtcNow });

            // Refresh data from remote
            await _productConfigurationVersionProvider.RefreshAsync(true, CancellationToken.None, false);
            await _transportStationProvider.RefreshAsync(true, CancellationToken.None, false);
            await _contractsProvider.RefreshAsync(true, CancellationToken.None, false);
            await _activationsProvider.RefreshAsync(true, CancellationToken.None, false);
            await _parkingActivationsProvider.RefreshAsync(true, CancellationToken.None, false);
            await _vehiclesProvider.RefreshAsync(true, CancellationToken.None, false);
        }
        
        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The null-conditional call skips raising the event when nothing is subscribed;
            // CallerMemberName fills in the calling property's name.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
