/*
 * Loads the customer's transaction history into a bindable list, one page at a time, and exports
 * either one transaction receipt or a date-range history as a PDF that the user can open or share.
 * The constructor loads nothing. Load runs when called directly, through RefreshCommand, or on the
 * ContractCreated message. It fetches a page from the transaction service and folds each
 * transaction's operations into one summary row. The row and the IsLoading flag are updated on the
 * main thread. Both download methods show the loading page around the request and pass the bytes
 * to SaveOrShareFile, which writes them to disk before handing them to the platform.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using MobileTicket.Forms.Annotations;
using MobileTicket.Forms.Configuration;
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Messages;
using MobileTicket.Forms.Services;
using MobileTicket.Forms.Services.SecureStorage;
using Stripe;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace MobileTicket.Forms.Content.ViewModels.UserAccount
{
    public class UserAccountHistoryViewModel : INotifyPropertyChanged
    {
        private readonly ILoadingPageService _loadingPageService;
        private readonly ITransactionService _transactionService;
        private readonly IProvideTransactionHistoryInformation _transactionHistoryInformationProvider;
        private readonly IErrorModalService _errorModalService;

        private bool _isLoading;
        private ObservableCollection<DisplayedCustomerTransaction> _customerTransactions;
        private ISystemActionsService _systemActionService;

        /// <summary>
        /// Load clears and appends to the existing instance rather than assigning a new one, so a
        /// bound list keeps observing the same collection.
        /// </summary>
        public ObservableCollection<DisplayedCustomerTransaction> CustomerTransactions
        {
            get => _customerTransactions;
            set
            {
                if (Equals(value, _customerTransactions)) return;
                _customerTransactions = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Load sets this true when it starts and false when it ends or fails, and both changes are
        /// posted to the main thread.
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                if (value == _isLoading) return;
                _isLoading = value;
                OnPropertyChanged();
            }
        }

        public ICommand RefreshCommand { get; set; }

        public UserAccountHistoryViewModel(ILoadingPageService loadingPageService,
            ITransactionService transactionService, 
            IProvideTransactionHistoryInformation transactionHistoryInformationProvider,
            IErrorModalService errorModalService, 
            ISystemActionsService systemActionService)
        {
            _loadingPageService = loadingPageService;
            _transactionService = transactionService;
            _transactionHistoryInformationProvider = transactionHistoryInformationProvider;
            _errorModalService = errorModalService;

            CustomerTransactions = new ObservableCollection<DisplayedCustomerTransaction>();
            _systemActionService = systemActionService;
            // The command ignores any parameter and always reloads from the first page, because
            // Load is called with skip 0.
            RefreshCommand = new Command(() => Load());

            // Any ContractCreated message sent with the Application as sender triggers a reload
            // from the first page; the subscription is keyed on this instance.
            MessagingCenter.Subscribe<Xamarin.Forms.Application>(this, AppMessage.ContractCreated, sender => Load());
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Callers cannot await this async void method, so every exception is caught here, sent to
        /// crash tracking and not rethrown. skip is the number of transactions already shown, and
        /// the page size comes from DisplayedHistoryTransactionNumber. With skip 0 the list is
        /// cleared and refilled; with any other value the fetched page is appended after the rows
        /// already present.
        /// </summary>
        public async void Load(int skip = 0)
        {
            try
            {
                Device.BeginInvokeOnMainThread(() => { IsLoading = true; });

                var customerTransactions =
                    await _transactionService.GetCustomerTransactionsAsync(skip,
                        _transactionHistoryInformationProvider.DisplayedHistoryTransactionNumber).ConfigureAwait(true);

                if (skip == 0)
                {
                    CustomerTransactions.Clear();
                }

                foreach (var customerTransaction in customerTransactions)
                {
                    // The product types are collected once per transaction, so each flag test
                    // below scans this small list instead of the operations.
                    var productTypes = customerTransaction.Operations.Select(x => x.ProductType).ToList();

                    // Each transaction gives one row. Amount is the sum of all its operation
                    // amounts. Each flag is true when any operation carries one of the two
                    // product-type codes tested for it, so one transaction can set several flags
                    // or none.
                    var displayed = new DisplayedCustomerTransaction
                    {
                        Id = customerTransaction.Id,
                        Date = customerTransaction.Date,
                        Amount = customerTransaction.Operations.Sum(x => x.Amount),
                        HasParkingProducts = productTypes.Contains(2) || productTypes.Contains(3),
                        HasTravelProducts = productTypes.Contains(1) || productTypes.Contains(7),
                        HasBikeRentalProducts = productTypes.Contains(6) || productTypes.Contains(5)
                    };
                    // Each row is posted to the main thread in loop order, so the rows keep the
                    // order the service returned them in.
                    Device.BeginInvokeOnMainThread(() => { CustomerTransactions.Add(displayed); });
                }

                Device.BeginInvokeOnMainThread(() => { IsLoading = false; });
            }
            catch (Exception e)
            {
                // Rows already posted before the failure stay in the list; only the loading flag
                // is reset.
                Crashes.TrackError(e);
                Device.BeginInvokeOnMainThread(() => { IsLoading = false; });
            }
        }

        /// <summary>
        /// Fetches the transaction's PDF receipt, and a null result does nothing further. Any
        /// exception, including one from saving or sharing, is tracked and shown in an error modal.
        /// The finally block hides the loading page on every path.
        /// </summary>
        public async void DownloadReceipt(DisplayedCustomerTransaction transaction)
        {
            try
            {
                _loadingPageService.ShowLoadingPage();

                byte[] document = await _transactionService.GetCustomerTransactionPdfAsync(transaction);

                if (document != null)
                {
                    await SaveOrShareFile("MTicketTransaction.pdf", "Transactions M'Ticket", document, "application/pdf");
                }
                
                
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                _errorModalService.DisplayError("Error opening file", this);
            }
            finally
            {
                _loadingPageService.HideLoadingPage();
            }
            
        }

        /// <summary>
        /// Same flow as DownloadReceipt, but it covers the transactions between the two dates and
        /// uses a different file name and share title.
        /// </summary>
        public async void DownloadHistory(DateTimeOffset startDate, DateTimeOffset endDate)
        {
            try
            {
                _loadingPageService.ShowLoadingPage();
                
                byte[] data = await _transactionService.GetCustomerTransactionHistoryAsync(startDate, endDate);
                // If exception thrown, will be catched further
                
                if(data != null)
                {
                    await SaveOrShareFile("Historique.pdf", "Historique M'Ticket", data, "application/pdf");
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                _errorModalService.DisplayError("Error opening file", this);
            }
            finally
            {
                _loadingPageService.HideLoadingPage();
            }
        }

        /// <summary>
        /// The bytes are first written to the cache directory, replacing any earlier file with the
        /// same name. On Android, when the app data directory is not empty, a second copy goes into
        /// that directory and is opened with the launcher instead of the share sheet. On other
        /// platforms the cached copy is shared. Write or launch failures propagate to the calling
        /// download method.
        /// </summary>
        private async Task SaveOrShareFile(string fileName, string shareTitle, byte[] data, string mimeType)
        {
            string tempFilePath = Path.Combine(FileSystem.CacheDirectory, fileName);
            System.IO.File.WriteAllBytes(tempFilePath, data);

            // OpenReadOnly, the sharing API not available on Android
            // (https://github.com/xamarin/Essentials/issues/722)
            if (Device.RuntimePlatform == Device.Android && !String.IsNullOrEmpty(FileSystem.AppDataDirectory))
            {
                // Copy the file to data directory
                    string permanentStorageFilePath = Path.Combine(FileSystem.AppDataDirectory, fileName);
                System.IO.File.WriteAllBytes(permanentStorageFilePath, data);
                ReadOnlyFile file = new ReadOnlyFile(permanentStorageFilePath, mimeType);
                await Launcher.OpenAsync(new OpenFileRequest(shareTitle, file));
            }
            else
            {
                var request = new ShareFileRequest
                {
                    Title = shareTitle,
                    File = new ShareFile(tempFilePath, mimeType)
                };
                await Share.RequestAsync(request);
            }
        }
    }
}
