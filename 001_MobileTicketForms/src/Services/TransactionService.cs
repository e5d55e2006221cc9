/*
 * Downloads transaction receipts and history as raw bytes, and passes paged transaction lists
 * through from the history provider. Both downloads handle the response status the same way: 200
 * returns the body, 404 logs a FileNotFoundException for crash reporting and shows an alert on the
 * main page, and any other status shows the connection error modal. Both failure paths return
 * null. A missing HTTP client is thrown to the caller as a NetworkInformationException.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading;
using Microsoft.AppCenter.Crashes;
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Infrastructure.Http;
using MobileTicket.Forms.Localisation;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace MobileTicket.Forms.Services
{
    public class TransactionService : ITransactionService
    {
        public TransactionService(
            IProvideHttpClient httpClientProvider, 
            IProvideTransactionHistory transactionHistoryProvider,
            IErrorModalService errorModalService)
        {
            _httpClientProvider = httpClientProvider;
            _transactionHistoryProvider = transactionHistoryProvider;
            _errorModalService = errorModalService;
        }

        public async Task<System.Collections.Generic.IEnumerable<CustomerTransaction>> GetCustomerTransactionsAsync(
            int skip, int take)
        {
            // The history provider can return null, which is passed on unchanged.
            return await _transactionHistoryProvider.Get(skip, take);
        }
        
        public async Task<byte[]> GetCustomerTransactionPdfAsync(
            DisplayedCustomerTransaction transaction)
        {
            using (var client = await _httpClientProvider.GetClientAsync(CancellationToken.None))
            {
                if (client == null)
                {
                    throw new NetworkInformationException();
                }

                // Only the transaction id is sent; no other field of the displayed transaction is
                // used.
                var response = await client.GetAsync($"api/receipt/downloadReceipt?transactionId={transaction.Id}", CancellationToken.None);
                switch (response.StatusCode)
                {
                    case HttpStatusCode.OK:
                        // The body is returned whole, with no check of its content type.
                        return await response.Content.ReadAsByteArrayAsync();
                    case HttpStatusCode.NotFound:
                        Crashes.TrackError(new System.IO.FileNotFoundException($"TransactionId = {transaction.Id}"));
                        // The alert is awaited, so null is returned only after the user dismisses
                        // it.
                        await Application.Current.MainPage.DisplayAlert(
                            Translations.GLOBAL_ERRORMODAL_TITLE,
                            Translations.USERACCOUNTHISTORYVIEWMODEL_UNABLETOFINDRECEIPTMESSAGE,
                            Translations.GLOBAL_ERRORMODAL_RETURN);
                        return null;
                    default:
                        // Covers every status other than 200 and 404, such as 401 or 500.
                        _errorModalService.DisplayError(Translations.GLOBAL_ERRORMODAL_UNABLECONNECT, this);
                        return null;
                }
            }
        }

        public async Task<byte[]> GetCustomerTransactionHistoryAsync(DateTimeOffset startDate,
            DateTimeOffset endDate)
        {
            using (var client = await _httpClientProvider.GetClientAsync(CancellationToken.None))
            {
                if (client == null)
                {
                    throw new NetworkInformationException();
                }
                
                // The "s" format writes the date and clock time without the offset, so a value
                // carrying +02:00 is sent as its local clock time with the offset dropped.
                var response = await client.GetAsync($"api/receipt/history?startDate={startDate.ToString("s")}&endDate={endDate.ToString("s")}",
                    CancellationToken.None);
                
                switch (response.StatusCode)
                {
                    case HttpStatusCode.OK:
                        return await response.Content.ReadAsByteArrayAsync();
                    case HttpStatusCode.NotFound:
                        // The history case shows the same receipt-not-found message as a missing
                        // receipt.
                        Crashes.TrackError(new System.IO.FileNotFoundException($"User history"));
                        await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE,
                            Translations.USERACCOUNTHISTORYVIEWMODEL_UNABLETOFINDRECEIPTMESSAGE,
                            Translations.GLOBAL_ERRORMODAL_RETURN);
                        return null;
                    default:
                        _errorModalService.DisplayError(Translations.GLOBAL_ERRORMODAL_UNABLECONNECT, this);
                        return null;
                }
            }
        }
        
        readonly IProvideHttpClient _httpClientProvider;
        readonly IProvideTransactionHistory _transactionHistoryProvider;
        readonly IErrorModalService _errorModalService;
    }
}
