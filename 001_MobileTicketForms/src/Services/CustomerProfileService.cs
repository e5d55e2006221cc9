/*
 * Holds the customer's profiles and picture, cached both in memory and in encrypted files, and
 * wraps the account profile endpoints. RefreshAsync runs behind a lock shared by all instances. It
 * loads the encrypted files until a pass succeeds, then fetches the profile list when forced or at
 * most once an hour, and fetches the picture when needed. A changed profile list is stored
 * encrypted and announced with CustomerProfileUpdate, and after the first pass it also triggers a
 * forced contracts refresh. The other methods each open a client, call one endpoint and throw on a
 * non-success status; SubmitProfileRequestAsync builds its body from the current subscription
 * request.
 */
using Crashes = Microsoft.AppCenter.Crashes;
using MobileTicket.Forms.ExtensionMethods;
using MobileTicket.Forms.Infrastructure.Http;
using MobileTicket.Forms.Messages;
using MobileTicket.Forms.Services.CustomerSubscriptionRequest;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Braverix.MTicket.Shared.Account;
using Braverix.MTicket.Shared.Account.CustomerSubscriptionRequest;
using Xamarin.Forms;
using MobileTicket.Forms.Configuration;
using System.IO;

namespace MobileTicket.Forms.Services
{
    public class CustomerProfileService : ICustomerProfileService
    {

        private readonly ICypherFileService _cypherFileService;
        private readonly IProvideContracts _contractProvider;
        private readonly ICustomerSubscriptionRequestProvider _customerSubscriptionRequestProvider;
        private readonly IProvideHttpClient _httpClientProvider;
        /// <summary>
        /// Defaults to DateTimeOffset.MinValue, so the first RefreshAsync always passes the hourly
        /// check.
        /// </summary>
        private DateTimeOffset _lastUpdateDate;
        /// <summary>
        /// Static, so every instance of this service waits on the same lock.
        /// </summary>
        private static readonly SemaphoreSlim _lock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Replaced as a whole by Interlocked.Exchange and never edited in place, so a list already
        /// handed out by GetProfiles keeps its contents.
        /// </summary>
        private List<CustomerProfile> _profileCache = new List<CustomerProfile>();

        private CustomerPicture? _customerPicture;


        public CustomerProfileService(ICypherFileService cypherFileService, IProvideHttpClient httpClientProvider, IProvideContracts contractProvider, ICustomerSubscriptionRequestProvider customerSubscriptionRequestProvider)
        {
            _httpClientProvider = httpClientProvider;
            _cypherFileService = cypherFileService;
            _contractProvider = contractProvider;
            _customerSubscriptionRequestProvider = customerSubscriptionRequestProvider;
        }

        /// <summary>
        /// Stays true until a refresh completes without throwing. Until then the files are reread
        /// on each call and a profile change does not refresh contracts.
        /// </summary>
        private bool firstUpdate = true;
        public async Task RefreshAsync(bool force, CancellationToken cancellationToken)
        {
            // No cancellation token is passed here, so waiting for the lock cannot be cancelled.
            await _lock.WaitAsync().ConfigureAwait(false);

            try
            {
                if (firstUpdate)
                {
                    var fromFile = ReadProfileListFromFile();
                    // Swaps only when the file's list differs from the cache, compared element by
                    // element with the profile type's equality.
                    if (fromFile != null && !_profileCache.SequenceEqual(fromFile))
                    {
                        Interlocked.Exchange(ref _profileCache, fromFile);
                    }

                    // Reads the picture file only when no picture is loaded; CustomerPicture is
                    // also null when the loaded picture has no Data.
                    if (CustomerPicture == null)
                    {
                        _customerPicture = ReadProfilePictureFromFile();
                    }
                }

                // For example, after a fetch at 10:00, an unforced call at 10:30 skips the server
                // and one at 11:01 fetches again.
                if (force || _lastUpdateDate < DateTimeOffset.UtcNow.AddHours(-1))
                {
                    using HttpClient client = await _httpClientProvider.GetClientAsync(cancellationToken).ConfigureAwait(false);
                    bool profilesChanged = false;
                    if (client == null)
                    {
                        throw new System.Net.NetworkInformation.NetworkInformationException();
                    }

                    HttpResponseMessage httpResponse = await client.GetAsync("api/account/profile/userprofiles", cancellationToken).ConfigureAwait(false);
                    if (!httpResponse.IsSuccessStatusCode)
                    {
                        throw new Exception(httpResponse.ReasonPhrase ?? "");

                    }

                    var newProfiles = await httpResponse.DeserializeJsonAsAsync<List<CustomerProfile>>().ConfigureAwait(false);

                    // Compared with the cache, which at this point may hold the file contents from
                    // the first pass; an equal list causes no message, no write and no contracts
                    // refresh.
                    if (!_profileCache.SequenceEqual(newProfiles))
                    {
                        profilesChanged = true;
                        Interlocked.Exchange(ref _profileCache, newProfiles);


                        // Sent before the encrypted write, so listeners are notified even if
                        // storing then throws.
                        MessagingCenter.Send(Application.Current, AppMessage.CustomerProfileUpdate);


                        _cypherFileService.StoreEncrypted(FilePaths.CUSTOMERPROFILES, JsonConvert.SerializeObject(_profileCache));


                        // On the first pass a change does not refresh contracts; on later passes
                        // it forces a contracts refresh, which sends ContractsUpdated when it
                        // succeeds.
                        if (!firstUpdate)
                        {
                            // if user's profiles change --> refresh contracts
                            await _contractProvider.RefreshAsync(true, cancellationToken,false).ConfigureAwait(false);
                        }
                    }

                    // The non-short-circuit | evaluates all three tests. The picture is fetched
                    // when missing, when forced or after a profile change, and only if the
                    // customer has at least one profile.
                    if (((CustomerPicture == null) | force | profilesChanged) && _profileCache.Count > 0)
                    {
                        var pictureResponse = await client.GetAsync("api/account/profile/userpicture", cancellationToken).ConfigureAwait(false);
                        if (!pictureResponse.IsSuccessStatusCode)
                        {
                            // A throw here happens after the profiles are already swapped and
                            // stored, but it leaves _lastUpdateDate unchanged, so the next call
                            // retries.
                            throw new Exception(pictureResponse.ReasonPhrase ?? "");
                        }

                        CustomerPicture picture = await pictureResponse.DeserializeJsonAsAsync<CustomerPicture>().ConfigureAwait(false);
                        // A picture without Data leaves any earlier picture in place, both in
                        // memory and on disk.
                        if (picture != null && picture.Data != null)
                        {
                            _customerPicture = picture;

                            _cypherFileService.StoreEncrypted(FilePaths.CUSTOMERPICTURE, JsonConvert.SerializeObject(_customerPicture));
                        }
                    }

                    // Reached only when every step above succeeded.
                    _lastUpdateDate = DateTimeOffset.UtcNow;
                }
                firstUpdate = false;
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, and firstUpdate then stays true.
                Crashes.Crashes.TrackError(ex);
            }
            finally
            {
                _lock.Release();
            }
        }

        /// <summary>
        /// Returns null when the file is absent, when ReadEncrypted gives null, or when the
        /// decrypted text fails to deserialize.
        /// </summary>
        private List<CustomerProfile>? ReadProfileListFromFile()
        {
            if (!File.Exists(FilePaths.CUSTOMERPROFILES))
            {
                return null;
            }

            var cypheredJson = _cypherFileService.ReadEncrypted(FilePaths.CUSTOMERPROFILES);
            if (cypheredJson != null)
            {
                // A file that decrypts but no longer reads as a list counts as no file, so the
                // refresh still fetches the profiles from the server.
                try
                {
                    return JsonConvert.DeserializeObject<List<CustomerProfile>>(cypheredJson);
                }
                catch (JsonException ex)
                {
                    Crashes.Crashes.TrackError(ex);
                }
            }

            return null;
        }

        /// <summary>
        /// Follows the same path as ReadProfileListFromFile, for the picture file.
        /// </summary>
        private CustomerPicture? ReadProfilePictureFromFile()
        {
            if (!File.Exists(FilePaths.CUSTOMERPICTURE))
            {
                return null;
            }

            var cypheredJson = _cypherFileService.ReadEncrypted(FilePaths.CUSTOMERPICTURE);
            if (cypheredJson != null)
            {
                try
                {
                    return JsonConvert.DeserializeObject<CustomerPicture>(cypheredJson);
                }
                catch (JsonException ex)
                {
                    Crashes.Crashes.TrackError(ex);
                }
            }

            return null;

        }

        /// <summary>
        /// Returns the cached list itself, which stays empty until a refresh or the file fills it.
        /// </summary>
        public List<CustomerProfile> GetProfiles()
        {
            return _profileCache;
        }

        public async Task<CustomerAddress?> GetCustomerAddressAsync(CancellationToken cancellationToken)
        {
            using HttpClient client = await _httpClientProvider.GetClientAsync(cancellationToken);
            if (client == null)
            {
                throw new System.Net.NetworkInformation.NetworkInformationException();
            }

            HttpResponseMessage httpResponse = await client.GetAsync("api/account/profile/useraddress", cancellationToken);
            if (!httpResponse.IsSuccessStatusCode)
            {
                throw new Exception(httpResponse.ReasonPhrase ?? "");

            }

            // 204 counts as success, so it passes the check above and is returned as null instead
            // of being deserialized.
            if (httpResponse.StatusCode == HttpStatusCode.NoContent)
            {
                return await Task.FromResult<CustomerAddress?>(null);
            }

            return await httpResponse.DeserializeJsonAsAsync<CustomerAddress>();
        }

        /// <summary>
        /// Null when no picture is loaded or when the loaded one has no Data.
        /// </summary>
        public byte[]? CustomerPicture
        {
            get
            {
                return _customerPicture?.Data;
            }
        }

        /// <summary>
        /// Unlike RefreshAsync, errors here reach the caller.
        /// </summary>
        public async Task<List<CustomerProfileRequestInformation>> CheckProfileRequestStatesAsync(CancellationToken cancellationToken)
        {
            try
            {
                using HttpClient client = await _httpClientProvider.GetClientAsync(cancellationToken);
                if (client == null)
                {
                    throw new System.Net.NetworkInformation.NetworkInformationException();
                }

                HttpResponseMessage httpResponse = await client.GetAsync("api/account/profile/openrequestinformation", cancellationToken);
                if (!httpResponse.IsSuccessStatusCode)
                {
                    throw new Exception(httpResponse.ReasonPhrase ?? "");

                }

                return await httpResponse.DeserializeJsonAsAsync<List<CustomerProfileRequestInformation>>();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public async Task SubmitProfileRequestAsync(CancellationToken cancellationToken)
        {
            // Identity and Address must be set, because their fields are read without null checks.
            var request = _customerSubscriptionRequestProvider.CurrentSubscriptionRequest;
            // Copies the client-side request field by field into the shared transport types that
            // are sent as the JSON body.
            var postBody = new Braverix.MTicket.Shared.Account.CustomerSubscriptionRequest.CustomerSubscriptionRequest()
            {
                Identity = new Braverix.MTicket.Shared.Account.CustomerSubscriptionRequest.CustomerSubscriptionRequestIdentity()
                {
                    Name = request.Identity.Name,
                    FirstName = request.Identity.FirstName,
                    Email = request.Identity.Email,
                    AgreeToReceiveCommercials = request.Identity.AgreeToReceiveCommercials,
                    BirthDate = request.Identity.BirthDate
                },
                Address = new Braverix.MTicket.Shared.Account.CustomerSubscriptionRequest.CustomerSubscriptionRequestAddress()
                {
                    HouseNumber = request.Address.HouseNumber,
                    Street = request.Address.Street,
                    City = request.Address.City,
                    PostalCode = request.Address.PostalCode,
                    Country = request.Address.Country,
                    InseeCode = request.Address.InseeCode,
                    Latitude = request.Address.Latitude,
                    Longitude = request.Address.Longitude
                },
                Attachements = new List<Attachement>(request.GetAttachments())
            };
            using HttpClient client = await _httpClientProvider.GetClientAsync(cancellationToken);
            if (client == null)
            {
                throw new System.Net.NetworkInformation.NetworkInformationException();
            }
            // Removes the client timeout, so the upload with its attachments ends only with a
            // response, an error or the cancellation token.
            client.Timeout = System.Threading.Timeout.InfiniteTimeSpan;

            HttpResponseMessage httpResponse = await client.PostAsync("api/account/profile/resident/request", JsonContent.Of(postBody), cancellationToken);
            if (!httpResponse.IsSuccessStatusCode)
            {
                throw new Exception(httpResponse.ReasonPhrase ?? "");

            }
        }

        public async Task<bool> CanRequestProfileAsync(CancellationToken cancellationToken)
        {
            using HttpClient client = await _httpClientProvider.GetClientAsync(cancellationToken);
            if (client == null)
            {
                throw new System.Net.NetworkInformation.NetworkInformationException();
            }

            HttpResponseMessage httpResponse = await client.GetAsync("api/account/profile/can-request", cancellationToken);
            if (!httpResponse.IsSuccessStatusCode)
            {
                throw new Exception(httpResponse.ReasonPhrase ?? "");
            }

            // Only 200 returns true; another success code such as 204 returns false, and a
            // non-success code has already thrown.
            if (httpResponse.StatusCode == HttpStatusCode.OK)
            {
                return await Task.FromResult(true);
            }

            return await Task.FromResult(false);
        }
    }

}
