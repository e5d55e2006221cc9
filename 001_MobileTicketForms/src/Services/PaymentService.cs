/*
 * Handles card payments: it tokenises card details with Stripe and either saves the card on the
 * server or keeps it in memory as a one-off card, and it submits ticket, parking and bike-rental
 * transactions. After a transaction is posted, the server's answer either leads straight to a
 * status check or sends the user through a 3-D Secure page pushed on the navigation stack. In the
 * 3-D Secure case a SynchronizationData holds the transaction id and a TaskCompletionSource that
 * the posting call awaits. A later status check, a timed-out cancellation or a newer 3-D Secure
 * flow completes it. A single-slot semaphore serialises access to that shared record and to status
 * processing.
 */
using MobileTicket.Forms.Configuration;
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Content.Views;
using MobileTicket.Forms.Infrastructure.Http;
using MobileTicket.Forms.Localisation;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using Braverix.MTicket.Shared.Payment;
using Xamarin.Forms;
using static System.TimeZoneInfo;
using Microsoft.AppCenter.Crashes;

namespace MobileTicket.Forms.Services
{
    public class PaymentService : IPaymentService
    {
        private readonly IProvideHttpClient _httpClientProvider;
        private readonly IProvideContracts _contractsProvider;
        private readonly IProvide3DSecureInformation _threeDSecureInformationProvider;
        private readonly ILoadingPageService _loadingPageService;
        /// <summary>
        /// Holds the one card registered without saving: the Key is the request body that carries
        /// the Stripe token and name, and the Value is the model used for display. A new
        /// registration replaces it, and clearing resets both to null.
        /// </summary>
        private KeyValuePair<CreateCreditCard, DisplayedCard> _temporaryCardToken;
        private readonly ISystemActionsService _systemActionsService;
        private readonly IProvideStripePublicKey _stripeKeyProvider;
        /// <summary>
        /// Has one slot, so only one caller at a time can read the transaction status and act on
        /// it, or replace or complete _currentSynchronizationData.
        /// </summary>
        private readonly SemaphoreSlim _paymentSemaphore = new SemaphoreSlim(1, 1);
        private Timer _timer;
        private int _timerLoopCounter = 0;
        /// <summary>
        /// Holds the single 3-D Secure flow in progress, or null when none is waiting. Whoever
        /// completes its TaskCompletionSource also cancels its token source and sets the field back
        /// to null.
        /// </summary>
        private SynchronizationData _currentSynchronizationData;

        /// <summary>
        /// The cast requires the application's MainPage to be a NavigationPage, otherwise it throws
        /// InvalidCastException.
        /// </summary>
        public NavigationPage NavigationPage => (NavigationPage)Application.Current.MainPage;

        public PaymentService(ISystemActionsService systemActionsService,
                              IProvideHttpClient httpClientProvider,
                              IProvideStripePublicKey stripeKeyProvider,
                              IProvideContracts contractsProvider,
                              IProvide3DSecureInformation threeDSecureInformationProvider,
                              ILoadingPageService loadingPageService)
        {
            _systemActionsService = systemActionsService;
            _httpClientProvider = httpClientProvider;
            _stripeKeyProvider = stripeKeyProvider;
            _contractsProvider = contractsProvider;
            _threeDSecureInformationProvider = threeDSecureInformationProvider;
            _loadingPageService = loadingPageService;
        }

        /// <summary>
        /// Creates a Stripe card token from the raw details and stores it only in
        /// _temporaryCardToken, replacing any earlier one. Nothing is sent to the app's server, and
        /// GetTemporaryCard hands the pair out later.
        /// </summary>
        public async Task RegisterCardWithoutSavingAsync(string number,
                                                         int expiryMonth,
                                                         int expiryYear,
                                                         string cvv,
                                                         string name,
                                                         CancellationToken cancellationToken)
        {
            // A new Stripe client is built on each call from the public key, which permits token
            // creation only.
            var tokenService = new Stripe.TokenService(new Stripe.StripeClient(_stripeKeyProvider.PublicKey));
            var token = await tokenService.CreateAsync(new Stripe.TokenCreateOptions
            {
                Card = new Stripe.TokenCardOptions
                {
                    Number = number,
                    ExpMonth = expiryMonth.ToString(),
                    ExpYear = expiryYear.ToString(),
                    Cvc = cvv,
                    Name = name
                }
            },
            cancellationToken: cancellationToken);

            // Substring(15, 4) takes the four characters starting at index 15, so number must be
            // at least 19 characters long or Substring throws ArgumentOutOfRangeException. The
            // expiry becomes 23:59:59 on the last day of the expiry month; for example, month 2 in
            // a non-leap year gives day 28. BaseUtcOffset is the zone's standard offset and
            // carries no daylight-saving adjustment.
            var displayedCard = new DisplayedCard(id: -1,
                                           last4Digits: number.Substring(15, 4),
                                           new DateTimeOffset(expiryYear, expiryMonth, DateTime.DaysInMonth(expiryYear, expiryMonth), 23, 59, 59, offset: Local.BaseUtcOffset));

            // Only the token id and the name that Stripe echoes back are kept, so the raw number
            // and CVV are not stored.
            var creditCard = new CreateCreditCard
            {
                Name = token.Card.Name,
                Token = token.Id
            }; 
            _temporaryCardToken = new KeyValuePair<CreateCreditCard, DisplayedCard>(creditCard, displayedCard);
        }

        /// <summary>
        /// Builds the same temporary pair as RegisterCardWithoutSavingAsync from a token created
        /// elsewhere and last four digits supplied by the caller. It completes synchronously and
        /// makes no network call.
        /// </summary>
        public void RegisterCardWithoutSavingFromTokenAsync(string tokenId,
                                                           string cardName,
                                                           string last4,
                                                           int expiryYear,
                                                           int expiryMonth,
                                                           CancellationToken cancellationToken = default)
        {
            var displayedCard = new DisplayedCard(
                id: -1,
                last4Digits: last4,
                new DateTimeOffset(expiryYear, expiryMonth, DateTime.DaysInMonth(expiryYear, expiryMonth), 23, 59, 59, offset: Local.BaseUtcOffset)
            );

            var creditCard = new CreateCreditCard
            {
                Name = cardName,
                Token = tokenId
            };

            _temporaryCardToken = new KeyValuePair<CreateCreditCard, DisplayedCard>(creditCard, displayedCard);
        }

        /// <summary>
        /// Returns the default pair, with a null Key and Value, when no card was registered or
        /// after ClearTemporaryCreditCard.
        /// </summary>
        public KeyValuePair<CreateCreditCard, DisplayedCard> GetTemporaryCard()
        {
            return _temporaryCardToken;
        }

        public void ClearTemporaryCreditCard()
        {
            _temporaryCardToken = default;
        }

        /// <summary>
        /// Posts the request and reads a PaymentResult. With no 3-D Secure URL it checks the status
        /// at once; otherwise the task completes only when the 3-D Secure flow's
        /// TaskCompletionSource does.
        /// </summary>
        public async Task CreateTransactionAsync(TransactionRequest transactionRequest, CancellationToken cancellationToken)
        {
            using (var httpClient = await _httpClientProvider.GetClientAsync(cancellationToken))
            {
                HttpResponseMessage response = await httpClient
                    .PostAsync(
                        "api/business-transaction-requests",
                        JsonContent.Of(transactionRequest),
                        cancellationToken
                    );

                var paymentResult = await response.DeserializeJsonAsAsync<PaymentResult>();

                // If the body deserialises to null, the transaction id passed on is null, and
                // TryProcessPendingPaymentAsync falls back to the current synchronization data's
                // id or does nothing.
                if (string.IsNullOrEmpty(paymentResult?.ThreeDSecureUrl))
                {
                    await TryProcessPendingPaymentAsync(paymentResult?.TransactionId, cancellationToken);
                }
                else
                {
                    await Handle3DSecureUrlAsync(cancellationToken, paymentResult);
                }
            }
        }
        
        /// <summary>
        /// Works like the general transaction overload but posts to the parking endpoint.
        /// </summary>
        public async Task CreateTransactionAsync(ParkingTransactionRequest transactionRequest, CancellationToken cancellationToken)
        {
            using (var httpClient = await _httpClientProvider.GetClientAsync(cancellationToken))
            {
                HttpResponseMessage response = await httpClient
                    .PostAsync(
                        "api/business-transaction-parking-requests",
                        JsonContent.Of(transactionRequest),
                        cancellationToken
                    );

                var paymentResult = await response.DeserializeJsonAsAsync<PaymentResult>();
                if (string.IsNullOrEmpty(paymentResult?.ThreeDSecureUrl))
                {
                    await TryProcessPendingPaymentAsync(paymentResult?.TransactionId, cancellationToken);
                }
                else
                {
                    await Handle3DSecureUrlAsync(cancellationToken, paymentResult);
                }
            }
        }

        /// <summary>
        /// Works like the general transaction overload but posts to the bike-rental endpoint, with
        /// one extra status check first.
        /// </summary>
        public async Task CreateTransactionAsync(BikeRentalTransactionRequest transactionRequest, CancellationToken cancellationToken)
        {
            using (var httpClient = await _httpClientProvider.GetClientAsync(cancellationToken))
            {
                HttpResponseMessage response = await httpClient
                    .PostAsync(
                        "api/business-transaction-bikerental-requests",
                        JsonContent.Of(transactionRequest),
                        cancellationToken
                    );

                // This is checked before deserialising, so a 409 Conflict body is never parsed as
                // a PaymentResult.
                if (!response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.Conflict)
                {
                    // Prepayment amount not finished
                    throw new BikeRentalTicketPendingException();
                }

                var paymentResult = await response.DeserializeJsonAsAsync<PaymentResult>();

                if (string.IsNullOrEmpty(paymentResult?.ThreeDSecureUrl))
                {
                    await TryProcessPendingPaymentAsync(paymentResult?.TransactionId, cancellationToken);
                }
                else
                {
                    await Handle3DSecureUrlAsync(cancellationToken, paymentResult);
                }
            }
        }

        /// <summary>
        /// Answers whether the transaction has left the waiting states. It uses the given id or
        /// else the current flow's id, and returns false when there is no id, when cancellation was
        /// requested or when the status request fails.
        /// </summary>
        public async Task<bool> Has3DSecurePassed(int? transactionId, CancellationToken cancellationToken)
        {
            var txId = transactionId ?? _currentSynchronizationData?.TransactionId;
            if (txId.HasValue && !cancellationToken.IsCancellationRequested)
            {
                try
                {
                    var (txStatus, contractId) = await GetTransactionStatusFromServer(txId.Value, cancellationToken);

                    switch (txStatus)
                    {
                        case TransactionStatus.Pending:
                        case TransactionStatus.WaitingFor3DSecureAuthentication:
                            return false;
                    }
                    // True covers every other status, including Paid as well as Refused and
                    // TimedOut, so callers must still run TryProcessPendingPaymentAsync to tell
                    // success from failure.
                    return true;
                }
                catch (Exception ex)
                {
                    // The error is reported to App Center crash tracking and swallowed, and the
                    // caller sees "not passed".
                    Crashes.TrackError(ex);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the server status and acts only on final states. Paid or DelayedFinished refreshes
        /// contracts; Refused or TimedOut creates a failure. While a 3-D Secure flow is active, the
        /// result is passed through its TaskCompletionSource instead of to this caller.
        /// </summary>
        public async Task TryProcessPendingPaymentAsync(int? transactionId, CancellationToken cancellationToken)
        {
            var txId = transactionId ?? _currentSynchronizationData?.TransactionId;
            if (txId.HasValue && !cancellationToken.IsCancellationRequested)
            {
                bool isPaymentProcessFinished = false;
                Exception processException = null;

                // The wait comes before the try, so a cancelled wait throws without reaching the
                // Release in finally.
                await _paymentSemaphore.WaitAsync(cancellationToken);

                try
                {
                    var (txStatus, contractId) = await GetTransactionStatusFromServer(txId.Value, cancellationToken);
                    // Pending, WaitingFor3DSecureAuthentication and any other status match no
                    // case. Nothing changes, and the method returns normally without completing
                    // the flow.
                    switch (txStatus)
                    {
                        case TransactionStatus.DelayedFinished:
                        case TransactionStatus.Paid:
                            _timer?.Dispose();
                            isPaymentProcessFinished = true;
                            // The contract id is stored before the forced refresh, so code reading
                            // LastCreatedContractId after the refresh sees the new contract.
                            _contractsProvider.LastCreatedContractId = contractId;
                            await _contractsProvider.RefreshAsync(true, cancellationToken);
                            break;
                        case TransactionStatus.Refused:
                        case TransactionStatus.TimedOut:
                            _timer?.Dispose();
                            isPaymentProcessFinished = true;
                            // The throw happens inside the try with isPaymentProcessFinished
                            // already true, so the catch captures it and finally decides where it
                            // goes.
                            throw new PaymentTransactionException(string.Format(Translations.PAYMENTSERVICE_FAILUREERRORFORMAT, txStatus));
                    }
                }
                catch (Exception ex)
                {
                    processException = ex;
                }
                finally
                {
                    // With a final status and an active flow, the outcome, whether exception or
                    // true, goes to the awaiting TaskCompletionSource and is not rethrown. In
                    // every other case a captured exception is rethrown to this caller after the
                    // semaphore is released. This includes a status request failure while still
                    // pending.
                    var shouldReleaseInFinally = true;
                    if (isPaymentProcessFinished && _currentSynchronizationData != null)
                    {
                        shouldReleaseInFinally = false;
                        if (processException != null)
                        {
                            _currentSynchronizationData?.TaskCompletionSource?.SetException(processException);
                        }
                        else
                        {
                            _currentSynchronizationData?.TaskCompletionSource?.SetResult(true);
                        }
                        // Cancelling the token source and clearing the field keep later status
                        // checks and CancelCurrentSynchronizationData from completing the same
                        // TaskCompletionSource twice.
                        _currentSynchronizationData?.CancellationTokenSource?.Cancel();
                        _currentSynchronizationData = null;
                    }
                    _paymentSemaphore.Release();
                    if (shouldReleaseInFinally && processException != null)
                    {
                        throw processException;
                    }
                }
            }
        }

        /// <summary>
        /// Throws NetworkInformationException when the provider returns no client. Otherwise it
        /// deserialises the card list from the response.
        /// </summary>
        public async Task<IEnumerable<CreditCard>> GetCreditCardsAsync(CancellationToken cancellationToken)
        {
            using (var client = await _httpClientProvider.GetClientAsync(cancellationToken))
            {
                if (client == null)
                    throw new NetworkInformationException();

                var urlResponse = await client.GetAsync("/api/credit-cards", cancellationToken);
                return await urlResponse.DeserializeJsonAsAsync<IEnumerable<CreditCard>>();
            }
        }

        /// <summary>
        /// EnsureSuccessStatusCode turns any non-success response into an HttpRequestException.
        /// </summary>
        public async Task DeleteCreditCardAsync(int creditCardId, CancellationToken cancellationToken = default)
        {
            using (var client = await _httpClientProvider.GetClientAsync(cancellationToken))
            {
                if (client == null)
                    throw new NetworkInformationException();

                (await client
                .DeleteAsync($"api/credit-cards/{creditCardId}", cancellationToken))
                .EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// Asks the server to cancel the transaction and reads back the resulting status. Only
        /// TimedOut has an effect: it fails the active flow's TaskCompletionSource, or it throws
        /// here when no flow exists. Any other status returns quietly.
        /// </summary>
        public async Task CancelTransaction(int transactionId, CancellationToken cancellationToken)
        {
            await _paymentSemaphore.WaitAsync(cancellationToken);
            try
            {
                using (var client = await _httpClientProvider.GetClientAsync(cancellationToken))
                {
                    if (client == null)
                        throw new NetworkInformationException();

                    var response = await client.PostAsync($"api/business-transactions/{transactionId}/cancellation", null, cancellationToken);

                    // The body is deserialised before the status code is checked.
                    var txStatus = await response.DeserializeJsonAsAsync<TransactionStatus>();
                    // On this path the timeout goes to the awaiting CreateTransactionAsync call,
                    // and the token source is cancelled and the field cleared, so nothing
                    // completes it twice.
                    if (response.IsSuccessStatusCode 
                        && txStatus == TransactionStatus.TimedOut
                        && _currentSynchronizationData != null)
                    {
                        _timer?.Dispose();

                        _currentSynchronizationData.TaskCompletionSource.SetException(
                                                      new PaymentTransactionException(string.Format(Translations.PAYMENTSERVICE_TIMEOUT3DSECURE)));
                        _currentSynchronizationData.CancellationTokenSource.Cancel();
                        _currentSynchronizationData = null;
                    }
                    else if (response.IsSuccessStatusCode && txStatus == TransactionStatus.TimedOut)
                    {
                        // Without an active flow, the timeout is raised to whoever called
                        // CancelTransaction.
                        throw new PaymentTransactionException(string.Format(Translations.PAYMENTSERVICE_TIMEOUT3DSECURE));
                    }
                }
            }
            finally
            {
                _paymentSemaphore.Release();
            }
        }

        /// <summary>
        /// Unlike RegisterCardWithoutSavingAsync, the token is saved on the server as a stored
        /// card, and nothing is kept in _temporaryCardToken.
        /// </summary>
        public async Task RegisterCardAsync(string number,
                                               int expiryMonth,
                                               int expiryYear,
                                               string cvv,
                                               string name,
                                               CancellationToken cancellationToken)
        {
            var tokenService = new Stripe.TokenService(new Stripe.StripeClient(_stripeKeyProvider.PublicKey));
            var token = await tokenService.CreateAsync(new Stripe.TokenCreateOptions
            {
                Card = new Stripe.TokenCardOptions
                {
                    Number = number,
                    ExpMonth = expiryMonth.ToString(),
                    ExpYear = expiryYear.ToString(),
                    Cvc = cvv,
                    Name = name
                }
            },
            cancellationToken: cancellationToken);

            await RegisterCardOnServerAsync(token.Id, name, cancellationToken);
        }

        /// <summary>
        /// Saves a card from a token created elsewhere, such as by a platform payment sheet, with
        /// the same error handling as RegisterCardAsync.
        /// </summary>
        public async Task RegisterCardFromTokenAsync(string token,
                                                     string name,
                                                     CancellationToken cancellationToken = default)
        {
            await RegisterCardOnServerAsync(token, name, cancellationToken);
        }

        /// <summary>
        /// Ends any earlier 3-D Secure flow: it cancels its token source and fails its task with
        /// the obsolete-transaction message if that task is still open. It blocks on the semaphore
        /// with Wait rather than WaitAsync.
        /// </summary>
        public void CancelCurrentSynchronizationData()
        {
            if (_currentSynchronizationData != null)
            {
                _paymentSemaphore.Wait();
                try
                {
                    if (!_currentSynchronizationData.CancellationTokenSource.IsCancellationRequested)
                    {
                        _currentSynchronizationData.CancellationTokenSource.Cancel();
                    }
                    // The IsCompleted check avoids SetException throwing InvalidOperationException
                    // on a task that was already completed.
                    if (!_currentSynchronizationData.TaskCompletionSource.Task.IsCompleted)
                    {
                        _currentSynchronizationData.TaskCompletionSource.SetException(
                                                      new Exception(Translations.PAYMENTSERVICE_OBSOLETETRANSACTIONERRROR));
                    }
                    _currentSynchronizationData = null;
                }
                finally
                {
                    _paymentSemaphore.Release();
                }
            }
        }

        /// <summary>
        /// Posts the token and name to create a stored card. A 402 PaymentRequired response becomes
        /// a CardDeclinedException carrying the server's error code, and any other failure becomes
        /// an Exception with the reason phrase.
        /// </summary>
        private async Task RegisterCardOnServerAsync(string tokenId, string name,
                                                     CancellationToken cancellationToken)
        {
            using (var httpClient = await _httpClientProvider.GetClientAsync(cancellationToken))
            {
                var request = new HttpRequestMessage(HttpMethod.Post, "api/credit-cards")
                {
                    Content = JsonContent.Of(new CreateCreditCard
                    {
                        Token = tokenId,
                        Name = name
                    })
                };

                var response = await httpClient.SendAsync(request, cancellationToken);

                if (!response.IsSuccessStatusCode)
                {
                    if (response.StatusCode == HttpStatusCode.PaymentRequired)
                    {
                        // The error body is streamed straight into Newtonsoft's serializer to read
                        // only PaymentErrorMessage.Code.
                        using (var responseStream = new StreamReader(await response.Content.ReadAsStreamAsync()))
                        using (var jsonReader = new JsonTextReader(responseStream))
                        {
                            throw new CardDeclinedException(
                                new JsonSerializer().Deserialize<PaymentErrorMessage>(jsonReader).Code);
                        }
                    }
                    else
                        throw new Exception(response.ReasonPhrase);
                }
            }
        }

        /// <summary>
        /// Cancels any older flow, then records a new flow for this transaction under the semaphore
        /// and pushes the 3-D Secure web page. The returned task completes only when
        /// TryProcessPendingPaymentAsync, CancelTransaction or a later
        /// CancelCurrentSynchronizationData completes the new TaskCompletionSource.
        /// </summary>
        private async Task Handle3DSecureUrlAsync(CancellationToken cancellationToken, PaymentResult paymentResult)
        {
            // Cancelling the obsolete synchronization data
            CancelCurrentSynchronizationData();

            await _paymentSemaphore.WaitAsync(cancellationToken);
            try
            {
                // A fresh TaskCompletionSource and CancellationTokenSource are made per flow, so
                // completing or cancelling an older flow does not touch this one.
                _currentSynchronizationData = new SynchronizationData
                {
                    TransactionId = paymentResult.TransactionId,
                    TaskCompletionSource = new TaskCompletionSource<bool>(),
                    CancellationTokenSource = new CancellationTokenSource()
                };
            }
            finally
            {
                _paymentSemaphore.Release();
            }
            // The web view gets this service, the transaction id and the caller's token, which the
            // Popped handler later reads back.
            var webView = new ThreeDSWebView(paymentResult.ThreeDSecureUrl, this, paymentResult.TransactionId, _loadingPageService, cancellationToken);

            // The handler is attached before the push, so the pop that ends this page is observed.
            NavigationPage.Popped += ContinuePaymentProcessOnPoppedAsync;

            await NavigationPage.Navigation.PushAsync(webView);

            // The await lasts until the flow is completed elsewhere; an exception set there, such
            // as a refusal or a timeout, is rethrown here to the CreateTransactionAsync caller.
            await _currentSynchronizationData.TaskCompletionSource.Task;
        }

        /// <summary>
        /// Runs when a page is popped. It detaches itself first, so each Handle3DSecureUrlAsync
        /// subscription handles exactly one Popped event.
        /// </summary>
        private async void ContinuePaymentProcessOnPoppedAsync(object sender, NavigationEventArgs e)
        {
            ((NavigationPage)sender).Popped -= ContinuePaymentProcessOnPoppedAsync;

            var page = e.Page;

            // Only a popped 3-D Secure page continues the payment, and the loading page is shown
            // until the follow-up calls finish.
            if (page is ThreeDSWebView threeDSWebView)
            {
                try
                {
                    _loadingPageService.ShowLoadingPage();

                    // If authentication has not been returned from webview, then ask for payment validity
                    if (!threeDSWebView.AuthentificatinReturnReceived)
                    {
                        // When the page closed before the authentication return was seen, the
                        // server status decides the path. Left waiting means a full status check;
                        // still pending or waiting means the transaction is cancelled.
                        if (await Has3DSecurePassed(transactionId: threeDSWebView.TransactionId, threeDSWebView.CancellationToken))
                        {
                            await TryProcessPendingPaymentAsync(threeDSWebView.TransactionId, threeDSWebView.CancellationToken);
                        }
                        else
                        {
                            // If the server reports TimedOut, this fails the awaiting flow with
                            // the 3-D Secure timeout message.
                            await CancelTransaction(threeDSWebView.TransactionId, threeDSWebView.CancellationToken);
                        }
                    }
                    else
                    {
                        // An authentication return was received in the page, so the final status
                        // is read directly.
                        await TryProcessPendingPaymentAsync(threeDSWebView.TransactionId, threeDSWebView.CancellationToken);
                    }
                }
                finally
                {
                    _loadingPageService?.HideLoadingPage();
                }
            }
        }

        /// <summary>
        /// Fetches the transaction's status and its contract id, which may be null, read from the
        /// response body as a two-item tuple.
        /// </summary>
        private async Task<(TransactionStatus status, long? contractId)> GetTransactionStatusFromServer(int transactionId, CancellationToken cancellationToken)
        {
            using (var client = await _httpClientProvider.GetClientAsync(cancellationToken))
            {
                var response = await client.GetAsync($"api/business-transactions/{transactionId}/status");
                return await response.DeserializeJsonAsAsync<(TransactionStatus, long?)>();
            }
        }

        /// <summary>
        /// Links one 3-D Secure transaction to the task its CreateTransactionAsync call awaits and
        /// to a token source that is cancelled when the flow ends.
        /// </summary>
        internal class SynchronizationData
        {
            public int TransactionId { get; set; }
            public TaskCompletionSource<bool> TaskCompletionSource { get; set; }
            public CancellationTokenSource CancellationTokenSource { get; set; }
        }
    }
}
