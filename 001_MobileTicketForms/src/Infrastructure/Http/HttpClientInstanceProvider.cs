/*
 * Supplies HttpClient instances for the ticketing API. GetNewInstance returns a bare client, and
 * GetClientAsync returns one carrying a bearer token. To get the token, the provider reads a
 * cached one from secure storage under a one-slot semaphore. If the token is missing or due for
 * refresh, it makes sure device credentials and BLE key data exist, logs in with the OAuth
 * password grant, and stores the token, customer flags and BLE certificate. Secure storage entries
 * keyed by fixed strings are the state these methods share, and GetClientAsync returns null
 * instead of throwing when login fails.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using MobileTicket.Forms.Configuration;
using MobileTicket.Forms.Content.Models.NotificationPush;
using MobileTicket.Forms.ExtensionMethods;
using MobileTicket.Forms.Services;
using MobileTicket.Forms.Services.NotificationPush;
using MobileTicket.Forms.Services.SecureStorage;
using Newtonsoft.Json;
using braverix.acesscontrol.crypto;
using Xamarin.Essentials;

namespace MobileTicket.Forms.Infrastructure.Http
{
    internal class HttpClientInstanceProvider : IProvideHttpClient
    {
        /// <summary>
        /// With a single slot, only one caller at a time checks and renews the token. A caller that
        /// waits then finds the token the previous caller stored and does not log in again.
        /// </summary>
        private readonly SemaphoreSlim _loginSemaphore = new SemaphoreSlim(1, 1);

        private readonly INativeHttpClientHandlerProvider _nativeHttpClientHandlerProvider;
        private readonly IProvideDeviceInformation _deviceInformation;
        private readonly IProvideMTicketInformation _mTicketInformation;
        private readonly IProviderService _serviceProvider;
        private readonly INetworkService _networkService;
        private readonly IDeviceInstallationService _deviceInstallationService;
        private readonly IProvideVersionNumber _versionNumberProvider;
        private readonly IDigitalSignatureProvider _digitalSignatureProvider;
        private readonly ISecureStorageService<SecureStorageKeys.AuthenticationData> _secureStorageAuthService;

        public HttpClientInstanceProvider(INativeHttpClientHandlerProvider nativeHttpClientHandlerProvider,
            IProvideDeviceInformation deviceInformation,
            IProvideMTicketInformation mTicketInformation,
            IProviderService serviceProvider,
            INetworkService networkService,
            IDeviceInstallationService deviceInstallationService,
            IProvideVersionNumber versionNumberProvider,
            IDigitalSignatureProvider digitalSignatureProvider,
            ISecureStorageService<SecureStorageKeys.AuthenticationData> secureStorageAuthService
            )
        {
            _nativeHttpClientHandlerProvider = nativeHttpClientHandlerProvider;
            _deviceInformation = deviceInformation;
            _mTicketInformation = mTicketInformation;
            _serviceProvider = serviceProvider;
            _networkService = networkService;
            _deviceInstallationService = deviceInstallationService;
            _versionNumberProvider = versionNumberProvider;
            _digitalSignatureProvider = digitalSignatureProvider;
            _secureStorageAuthService = secureStorageAuthService;
            // Because the cached token is deleted here, the first GetClientAsync after
            // construction always performs a login.
            SecureStorage.Remove("API:TOKEN");
            // A zero DNS refresh timeout stops ServicePointManager from reusing cached DNS
            // resolutions.
            System.Net.ServicePointManager.DnsRefreshTimeout = 0;
        }

        /// <summary>
        /// Every call builds a new client on a new native handler with no Authorization header. The
        /// login and device-registration requests use this client directly.
        /// </summary>
        public HttpClient GetNewInstance()
        {
            var handller = _nativeHttpClientHandlerProvider.GetNativeHttpClientHandler();
            var client = new HttpClient(handller)
            {
                BaseAddress = new Uri(_mTicketInformation.MTicketUri),
                Timeout = TimeSpan.FromSeconds(90)
            };

            client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));
            client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("deflate"));

            var cultureInfo = Thread.CurrentThread.CurrentUICulture;
            // For a fr-FR UI culture, the header becomes fr-FR;q=0.95, fr;q=0.9, en;q=0.8,
            // *;q=0.5. For any English culture, including en-GB, only en and * are sent.
            if (!string.Equals("en", cultureInfo.TwoLetterISOLanguageName, StringComparison.OrdinalIgnoreCase))
            {
                client.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue(cultureInfo.IetfLanguageTag, 0.95));
                client.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue(cultureInfo.TwoLetterISOLanguageName, 0.9));
            }

            client.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue("en", 0.8));
            client.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue("*", 0.5));
            return client;
        }

        private async Task<HttpClient> GetNewHttpClientInstance(CancellationToken cancellationToken)
        {
            // Besoin d'un singleton lock pour la synchronisation des logins
            await _loginSemaphore.WaitAsync(cancellationToken);
            // The try starts only after the wait succeeds. A cancelled wait therefore throws to
            // the caller without releasing a slot it never took.
            try
            {
                var token = await SecureStorageExtensions.GetDataAsync<SecureStorageKeys.TokenApiData>("API:TOKEN");
                
                if (token == null || token.ShouldRefresh())
                {
                    // The device id may be null, and LoginWithPasswordFlowAsync then shortens the
                    // token lifetime to zero.
                    string installId = _deviceInstallationService.GetDeviceId();
                    var authenticationData = await GetOrCreateAuthenticationDataAsync(cancellationToken).ConfigureAwait(false);
                    // This is null when the stored BLE certificate is valid for more than another
                    // month, and in that case no new public key is sent.
                    var bleAuthenticationData = await GetOrCreateBluetoothAuthDataAsync(cancellationToken).ConfigureAwait(false);
                    var oauthToken = await LoginWithPasswordFlowAsync(
                        authenticationData,
                        installId,
                        bleAuthenticationData,
                        cancellationToken).ConfigureAwait(false);
                    // Crash and analytics reports are tagged with the customer id returned by the
                    // server.
                    AppCenter.SetUserId(oauthToken.CustomerId.ToString());
                    // The token is replaced by the stored copy, whose expiry is computed from the
                    // response.
                    token = await StoreTokenAsync(oauthToken).ConfigureAwait(false);

                    await StoreCustomerData(oauthToken).ConfigureAwait(false);
                    await StoreBleAuthenticationData(oauthToken, bleAuthenticationData).ConfigureAwait(false);
                }

                var client = GetNewInstance();
                client.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("bearer", token.AccessToken);
                _networkService.SetApiConnectionStatus(ApiConnectionStatus.Ok);
                return client;
            }
            catch (Exception e)
            {
                _networkService.SetApiConnectionStatus(ApiConnectionStatus.Fail);
                return null;
            }
            finally 
            { 
                // Releasing in finally means a failed login does not block later callers.
                _loginSemaphore.Release(); 
            }
        }

        private async Task StoreBleAuthenticationData(OAuthResponse oauthToken, SecureStorageKeys.BLEAuthenticationData bleAuthenticationData)
        {
            // The certificate is stored only when a new key pair was sent and the server returned
            // a certificate. It is saved together with that key pair's private key.
            if(bleAuthenticationData != null && oauthToken.BleCertificate != null)
            {
                bleAuthenticationData.CertificateB64 = oauthToken.BleCertificate;
                await SecureStorageExtensions.SetDataAsync("MTICKET:BLE_AUTH_KEY", bleAuthenticationData).ConfigureAwait(false);
            }
        }

        private async Task StoreCustomerData(OAuthResponse oauthToken)
        {
            // An existing record keeps its own CustomerId. Only a newly created record takes the
            // id from the response, while both flags are overwritten every time. This is the same
            // entry that SecureStorageModule binds to the CustomerData service.
            var customerData = await SecureStorageExtensions.GetDataAsync<SecureStorageKeys.CustomerData>("MTICKET:CUSTOMER_DATA") 
                    ?? new SecureStorageKeys.CustomerData { CustomerId = oauthToken.CustomerId };
            customerData.ExpirementalFeaturesAllowed = oauthToken.ExpirementalFeaturesAllowed;
            customerData.RequestReview = oauthToken.RequestReview;
            await SecureStorageExtensions.SetDataAsync("MTICKET:CUSTOMER_DATA", customerData).ConfigureAwait(false);
        }

        /// <summary>
        /// This returns null rather than throwing when login fails after the semaphore is acquired.
        /// </summary>
        public async Task<HttpClient> GetClientAsync(CancellationToken cancellationToken)
        {
            return await GetNewHttpClientInstance(cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Stores a token on the secure storage for future requests.
        /// </summary>
        /// <param name="oauthToken">Oauth response from service.</param>
        private static async Task<SecureStorageKeys.TokenApiData> StoreTokenAsync(OAuthResponse oauthToken)
        {
            // ExpiresAt is now (UTC) plus ExpiresIn seconds, so an expires_in of 3600 gives one
            // hour from this moment.
            var token = new SecureStorageKeys.TokenApiData
            {
                AccessToken = oauthToken.AccessToken,
                ExpiresAt = DateTime.UtcNow.AddSeconds(oauthToken.ExpiresIn)
            };

            await SecureStorageExtensions.SetDataAsync("API:TOKEN", token).ConfigureAwait(false);
            return token;
        }

        private async Task<OAuthResponse> LoginWithPasswordFlowAsync(SecureStorageKeys.AuthenticationData authenticationData, string installId, SecureStorageKeys.BLEAuthenticationData bleAuthenticationData, CancellationToken cancellationToken)
        {
            // The device id is sent under both azure_install_id and install_id, while the client
            // credentials come from app configuration.
            var kvps = new Dictionary<string, string>
            {
                {"grant_type", "password"},
                {"client_id", _mTicketInformation.ClientId},
                {"client_secret", _mTicketInformation.ClientSecret},
                {"username", authenticationData.Username},
                {"password", authenticationData.Password},
                {"platform", _deviceInformation.Platform},
                {"os_version", _deviceInformation.OsVersion},
                {"azure_install_id", installId},
                {"app_version", _versionNumberProvider.Get()},
                {"install_id", installId?.ToString()}
            };

            // The BLE public key is added only when new key material is being registered.
            if(bleAuthenticationData != null)
            {
                kvps.Add("ble_puk", bleAuthenticationData.PublicKey);
            }

            var request = new HttpRequestMessage(HttpMethod.Post, "identity/token")
            {
                Content = new FormUrlEncodedContent(kvps)
            };

            // The login call uses a bare client, so it carries no bearer token and does not
            // re-enter the semaphore.
            var response = await GetNewInstance().SendAsync(request, cancellationToken).ConfigureAwait(false);

            // A 409 response wipes all secure storage, local files and caches, then logs in again
            // with freshly read or created credentials. This repeats for as long as the server
            // keeps answering 409.
            if (response.StatusCode == System.Net.HttpStatusCode.Conflict)
            {
                SecureStorage.RemoveAll();
                FilePaths.ClearFiles();
                _serviceProvider.ClearAllLocalCaches();

                // This flag is written back after RemoveAll deleted it.
                await SecureStorage.SetAsync("APP:ALREADY_STARTED",
                    bool.TrueString).ConfigureAwait(false);

                authenticationData = await GetOrCreateAuthenticationDataAsync(cancellationToken).ConfigureAwait(false);
                return await LoginWithPasswordFlowAsync(authenticationData, installId, bleAuthenticationData, cancellationToken).ConfigureAwait(false);
            }

            var oauthToken = await response.DeserializeJsonAsAsync<OAuthResponse>().ConfigureAwait(false);

            if (installId == null)
            {
                // Without an install id, a zero lifetime makes the stored token expire at the
                // moment it is saved.
                oauthToken.ExpiresIn = 0;
            }

            return oauthToken;
        }

        /// <summary>
        /// Builds a push installation for the given tags and PUTs it with a bare client. The push
        /// data is saved only on a success status. It returns the installation id, or null on
        /// failure or when no installation is available.
        /// </summary>
        private async Task<string?> RegisterDeviceAsync(params string[] tags)
        {
            // The null-conditional call turns a missing service into a null installation, which
            // leads to a null result.
            var deviceInstallation = _deviceInstallationService?.GetDeviceInstallation(tags);

            if (deviceInstallation is null) return null;

            var data = new SecureStorageKeys.NotificationPushData
            {
                DeviceToken = deviceInstallation.PushChannel,
                Tags = tags
            };

            var response = await GetNewInstance().PutAsync("api/notifications/installations", JsonContent.Of(deviceInstallation));
            if (response.IsSuccessStatusCode)
            {
                await SecureStorageExtensions.SetDataAsync("MTICKET:NOTIFICATION_PUSH", data);
                return deviceInstallation.InstallationId;
            }

            return null;
        }

        /// <summary>
        /// Creates credentials when none are stored: the username is two GUIDs concatenated (72
        /// characters) and the password is one GUID. The data is then read back, so the caller
        /// always gets what the storage service returns.
        /// </summary>
        private async Task<SecureStorageKeys.AuthenticationData> GetOrCreateAuthenticationDataAsync(CancellationToken cancellationToken)
        {
            var authenticationData = await _secureStorageAuthService.GetDataAsync().ConfigureAwait(false);

            if (authenticationData == null)
            {
                authenticationData = new SecureStorageKeys.AuthenticationData
                {
                    Username = $"{Guid.NewGuid()}{Guid.NewGuid()}",
                    Password = Guid.NewGuid().ToString()
                };
                await _secureStorageAuthService.SetDataAsync(authenticationData).ConfigureAwait(false);
            }

            authenticationData = await _secureStorageAuthService.GetDataAsync().ConfigureAwait(false);

            return authenticationData;
        }

        /// <summary>
        /// There are three cases. With nothing stored, a new key pair is saved and returned. With a
        /// stored certificate, the method returns null if the certificate expires more than a month
        /// ahead; otherwise, or if the certificate fails to parse, a new key pair replaces the
        /// stored data. Stored data without a certificate is returned unchanged, so its public key
        /// is sent again.
        /// </summary>
        private async Task<SecureStorageKeys.BLEAuthenticationData> GetOrCreateBluetoothAuthDataAsync(CancellationToken cancellationToken)
        {
            var bleAuthData = await SecureStorageExtensions.GetDataAsync<SecureStorageKeys.BLEAuthenticationData>("MTICKET:BLE_AUTH_KEY");
            if (bleAuthData == null)
            {
                var keyPair = _digitalSignatureProvider.GenerateKeyPair();
                bleAuthData = new SecureStorageKeys.BLEAuthenticationData
                {
                    PrivateKey = keyPair.PrivateKeyBase64,
                    PublicKey = keyPair.PublicKeyBase64
                };
                await SecureStorageExtensions.SetDataAsync("MTICKET:BLE_AUTH_KEY", bleAuthData);
                return bleAuthData;
            }
            else if(!string.IsNullOrWhiteSpace(bleAuthData.CertificateB64))
            {
                try
                {
                    var cert = new Certificate(Convert.FromBase64String(bleAuthData.CertificateB64));
                    // For example, a certificate expiring in 20 days fails this check, so a new
                    // key pair is generated.
                    if (cert.ExpieryDate > DateTime.Now.AddMonths(1))
                    {
                        return null;
                    }
                }
                catch(Exception e)
                {
                    // A certificate that cannot be decoded is reported and then treated as needing
                    // new keys.
                    Crashes.TrackError(e);
                }

                var keyPair = _digitalSignatureProvider.GenerateKeyPair();
                bleAuthData = new SecureStorageKeys.BLEAuthenticationData
                {
                    PrivateKey = keyPair.PrivateKeyBase64,
                    PublicKey = keyPair.PublicKeyBase64
                };
                await SecureStorageExtensions.SetDataAsync("MTICKET:BLE_AUTH_KEY", bleAuthData);
                return bleAuthData;
            }

            return bleAuthData;
        }
    }

    /// <summary>
    /// JSON body of the identity/token response, mapped from snake_case names.
    /// </summary>
    public class OAuthResponse
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
        
        [JsonProperty("token_type")]
        public string TokenType { get; set; }
        
        /// <summary>
        /// Lifetime in seconds, which StoreTokenAsync adds to the current UTC time.
        /// </summary>
        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }
        
        [JsonProperty("customer_id")]
        public int CustomerId { get; set; }

        [JsonProperty("allow_experimental")]
        public bool ExpirementalFeaturesAllowed { get; set; }

        [JsonProperty("ble_certificate")]
        public string? BleCertificate { get; set; }

        [JsonProperty("request_review")]
        public bool RequestReview { get; set; }
    }
}
