/*
 * Calls the backend's account endpoints and copies each answer into the device's secure storage.
 * Every network method first asks the injected provider for an HTTP client and treats a null
 * client as no network. It then sends one request, and on success writes the returned account
 * state under the user-account key, so GetUserAccountState can read it later without a network
 * call. The customer id is cached under its own key and fetched only when it is absent or zero.
 * RemoveAccount wipes secure storage, files and provider caches.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using MobileTicket.Forms.Configuration;
using MobileTicket.Forms.ExtensionMethods;
using MobileTicket.Forms.Infrastructure.CustomException;
using MobileTicket.Forms.Infrastructure.Http;
using MobileTicket.Forms.Localisation;
using Microsoft.AppCenter.Analytics;
using Braverix.MTicket.Shared.Account;
using Xamarin.Essentials;

namespace MobileTicket.Forms.Services
{
    /// <summary>
    /// One instance serves both interfaces, and both read and write the same secure-storage
    /// records, so a record written through one is seen through the other.
    /// </summary>
    public class AccountService : IAccountService, IProvideUserAccount
    {
        private readonly IProvideHttpClient _httpClientProvider;
        /// <summary>
        /// Used only by RemoveAccount, to drop the provider's local caches.
        /// </summary>
        private readonly IProviderService _providerService;

        public AccountService(IProvideHttpClient httpClientProvider, IProviderService providerService)
        {
            _httpClientProvider = httpClientProvider;
            _providerService = providerService;
        }

        /// <summary>
        /// forceUpdate is sent in the request body. On success the stored account record is
        /// replaced by a new one holding just the given address and the state the server returned.
        /// Any non-success status throws a bare Exception without reading the body.
        /// </summary>
        public async Task ConfirmMail(string email, bool forceUpdate, CancellationToken cancellationToken)
        {
            using var client = await _httpClientProvider.GetClientAsync(cancellationToken);

            // A null client becomes NetworkInformationException, a different type from the plain
            // Exception thrown on a failed response.
            if (client == null)
            {
                throw new NetworkInformationException();
            }

            var response =
                await client.PostAsync(
                    "api/account/mail",
                    JsonContent.Of(new RegisterMailRequest { Address = email, ForceUpdate = forceUpdate }),
                    cancellationToken
                );

            if (response.IsSuccessStatusCode)
            {
                var state = await response.DeserializeJsonAsAsync<AccountState>();
                await SecureStorageExtensions.SetDataAsync("MTICKET:USER_ACCOUNT",
                    new SecureStorageKeys.UserAccountData
                    {
                        MailAddress = email,
                        State = state
                    }
                );
            }
            else
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Returns true only when the server answers TransferValidated. Any other state in a
        /// successful answer is still stored and gives false.
        /// </summary>
        public async Task<bool> RequestTransfer(string email, CancellationToken cancellationToken)
        {
            using var client = await _httpClientProvider.GetClientAsync(cancellationToken);

            if (client == null)
            {
                throw new NetworkInformationException();
            }

            var response =
                await client.PostAsync(
                    "api/account/transfer-request",
                    JsonContent.Of(new RegisterMailRequest { Address = email }),
                    cancellationToken
                );

            if (response.IsSuccessStatusCode)
            {
                var state = await response.DeserializeJsonAsAsync<AccountState>();
                await SecureStorageExtensions.SetDataAsync("MTICKET:USER_ACCOUNT",
                    new SecureStorageKeys.UserAccountData
                    {
                        MailAddress = email,
                        State = state
                    }
                );

                return state == AccountState.TransferValidated;
            }

            // On status 429 the Retry-After value is read as an absolute time. For example, a time
            // 3.2 minutes from now gives Math.Ceiling(3.2) = 4 in the localized message. A blank
            // or unparseable value falls through to the plain Exception below.
            if (response.StatusCode == (HttpStatusCode)429)
            {
                var retryAfter = response.Headers.GetValues("Retry-After").FirstOrDefault();
                if (!string.IsNullOrWhiteSpace(retryAfter) && DateTimeOffset.TryParse(retryAfter, out var retryTime))
                {
                    throw new BusinessException(
                        string.Format(Translations.ACCOUNTSERVICE_MAXATTEMPTS_MESSAGE,
                            Math.Ceiling((retryTime - DateTimeOffset.Now).TotalMinutes)));
                }
            }

            throw new Exception();
        }

        /// <summary>
        /// Only transferCode is sent to the server; email is used just to fill the locally stored
        /// record. The result and the 429 handling follow RequestTransfer.
        /// </summary>
        public async Task<bool> ConfirmTransfer(string email, string transferCode, CancellationToken cancellationToken)
        {
            using var client = await _httpClientProvider.GetClientAsync(cancellationToken);

            if (client == null)
            {
                throw new NetworkInformationException();
            }

            var response =
                await client.PostAsync(
                    "api/account/transfer-confirmation",
                    JsonContent.Of(new ConfirmTransferRequest { TransferCode = transferCode }),
                    cancellationToken
                );

            if (response.IsSuccessStatusCode)
            {
                var state = await response.DeserializeJsonAsAsync<AccountState>();
                await SecureStorageExtensions.SetDataAsync("MTICKET:USER_ACCOUNT",
                    new SecureStorageKeys.UserAccountData
                    {
                        MailAddress = email,
                        State = state
                    }
                );

                return state == AccountState.TransferValidated;
            }

            if (response.StatusCode == (HttpStatusCode)429)
            {
                var retryAfter = response.Headers.GetValues("Retry-After").FirstOrDefault();
                if (!string.IsNullOrWhiteSpace(retryAfter) && DateTimeOffset.TryParse(retryAfter, out var retryTime))
                {
                    throw new BusinessException(
                        string.Format(Translations.ACCOUNTSERVICE_MAXATTEMPTS_MESSAGE,
                            Math.Ceiling((retryTime - DateTimeOffset.Now).TotalMinutes)));
                }
            }

            throw new Exception();
        }

        /// <summary>
        /// A 403 answer is handled like success, so local data is wiped even when the server
        /// refuses the delete.
        /// </summary>
        public async Task RemoveAccount(CancellationToken cancellationToken)
        {
            using var client = await _httpClientProvider.GetClientAsync(cancellationToken);

            if (client == null)
            {
                throw new NetworkInformationException();
            }

            var response = await client.DeleteAsync("api/account", cancellationToken);

            if (response.IsSuccessStatusCode || response.StatusCode == HttpStatusCode.Forbidden)
            {
                // RemoveAll clears every secure-storage entry, including the customer data and the
                // AES key and IV that CypherFileService keeps there.
                Xamarin.Essentials.SecureStorage.RemoveAll();
                FilePaths.ClearFiles();
                _providerService.ClearAllLocalCaches();
                // This is written after RemoveAll because an earlier write would be erased.
                // bool.ToString() stores "True".
                await Xamarin.Essentials.SecureStorage.SetAsync("APP:ALREADY_STARTED", true.ToString());
            }
            else
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Returns the cached id and calls the server only when no record is stored or its id is 0.
        /// Any failure during that fetch is swallowed, whether network, status or parse. A stored
        /// record with id 0 whose fetch fails therefore yields "0".
        /// </summary>
        public async Task<string> GetUserIdAsync(CancellationToken cancellationToken)
        {
            var customerData = await SecureStorageExtensions.GetDataAsync<SecureStorageKeys.CustomerData>("MTICKET:CUSTOMER_DATA");

            if (customerData == null || customerData.CustomerId == 0)
            {
                try
                {
                    using var client = await _httpClientProvider.GetClientAsync(cancellationToken);

                    if (client == null)
                    {
                        throw new NetworkInformationException();
                    }

                    var response = await client.GetAsync("api/account/id", cancellationToken);

                    if (response.IsSuccessStatusCode)
                    {
                        // The body must be a bare integer. A non-numeric body makes int.Parse
                        // throw, and the catch below absorbs it.
                        var customerId = int.Parse(await response.Content.ReadAsStringAsync());
                        // With no record read above (e.g. after a wipe), the one the sign-in just
                        // stored is taken, so its flags are kept.
                        customerData ??= await SecureStorageExtensions.GetDataAsync<SecureStorageKeys.CustomerData>("MTICKET:CUSTOMER_DATA")
                            ?? new SecureStorageKeys.CustomerData();
                        customerData.CustomerId = customerId;

                        await SecureStorageExtensions.SetDataAsync("MTICKET:CUSTOMER_DATA", customerData);
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
                catch
                {
                    
                }
            }

            return customerData.CustomerId.ToString();
        }

        /// <summary>
        /// Keeps the stored mail address and replaces only State with the server's value, then
        /// saves the record back. With nothing stored, a fresh record is created and its mail
        /// address stays at its default. A failed response throws with the HTTP reason phrase as
        /// the message and leaves storage unchanged.
        /// </summary>
        public async Task<SecureStorageKeys.UserAccountData> GetUserAccountStateFromServer(CancellationToken cancellationToken)
        {
            var userAccount = await GetUserAccountState();
            var current = userAccount ?? new SecureStorageKeys.UserAccountData();

            using var client = await _httpClientProvider.GetClientAsync(cancellationToken);

            if (client == null)
            {
                throw new NetworkInformationException();
            }

            var response = await client.GetAsync("api/account/status", cancellationToken);

            if (response.IsSuccessStatusCode)
            {
                var state = await response.DeserializeJsonAsAsync<AccountState>();
                current.State = state;

                await SecureStorageExtensions.SetDataAsync("MTICKET:USER_ACCOUNT", current);
            }
            else
            {
                throw new Exception(response.ReasonPhrase);
            }

            return current;
        }

        /// <summary>
        /// Reads local storage only. Callers such as GetUserAccountStateFromServer treat a null
        /// result as no stored record.
        /// </summary>
        public async Task<SecureStorageKeys.UserAccountData> GetUserAccountState()
        {
            return await SecureStorageExtensions.GetDataAsync<SecureStorageKeys.UserAccountData>("MTICKET:USER_ACCOUNT");
        }
    }
}
