/*
 * Keeps the user's contracts and free ride periods in memory, with the contracts also saved as a
 * JSON file so they outlast a restart. Get loads that file lazily on first use. RefreshAsync runs
 * one call at a time behind a one-slot semaphore; it reloads the file if needed, fetches contracts
 * and free ride times from the server when forced or stale, and then sends ContractsUpdated. The
 * server fetches write the file, record the update time in secure storage and swap the cached
 * lists atomically, and GetActiveFreeRideProduct and GetFreeRideTimes only read the cached free
 * ride list.
 */
using Crashes = Microsoft.AppCenter.Crashes;
using MobileTicket.Forms.Configuration;
using MobileTicket.Forms.ExtensionMethods;
using MobileTicket.Forms.Infrastructure.Http;
using MobileTicket.Forms.Messages;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Braverix.MTicket.Shared.Transport;
using Xamarin.Forms;

namespace MobileTicket.Forms.Services
{
    public class ContractsProvider : IProvideContracts, ICacheData
    {
        /// <summary>
        /// Null until the list is loaded from the file or the server, and null again after
        /// ClearCache; it is always replaced as a whole list.
        /// </summary>
        private List<UserContractInformation>? _cacheContract = null;
        /// <summary>
        /// Starts empty rather than null, so the first RefreshAsync still fetches through the Count
        /// == 0 test and GetFreeRideTimes returns an empty list before any fetch.
        /// </summary>
        private List<FreeRideTime>? _cacheFreeRideTimes = new List<FreeRideTime>();
        /// <summary>
        /// MinValue lets the one-second throttle on free ride fetches pass on the first refresh.
        /// </summary>
        private DateTimeOffset _lastFreeRideTimeUpdate = DateTimeOffset.MinValue;

        private readonly IProvideHttpClient _httpClientProvider;

        /// <summary>
        /// Allows only one RefreshAsync to run at a time.
        /// </summary>
        private readonly SemaphoreSlim _updateSemaphore = new SemaphoreSlim(1, 1);

        public long? LastCreatedContractId { get; set; }

        public ContractsProvider(IProvideHttpClient httpClientProvider)
        {
            _httpClientProvider = httpClientProvider;
        }

        public IEnumerable<UserContractInformation> Get()
        {
            if (_cacheContract == null)
            {
                var cache = ReadFromFile();
                // Installs the file's list only if no other thread filled the cache meanwhile; if
                // the file is missing or unreadable, the cache stays null and null is returned.
                Interlocked.CompareExchange(ref _cacheContract, cache, null);
            }
            return _cacheContract!;
        }

        public int? GetActiveFreeRideProduct()
        {
            if (_cacheFreeRideTimes != null)
            {
                // A period counts as active once it has started and until it ends, with the end
                // time exclusive.
                var result = _cacheFreeRideTimes.Where(ft => ft.StartDate <= DateTimeOffset.UtcNow && ft.EndDate > DateTimeOffset.UtcNow)
                    .Select(ft => ft.ProductId)
                    .FirstOrDefault();
                // FirstOrDefault yields 0 when no period is active, so 0 maps to null; for
                // example, an active period with ProductId 7 returns 7, and no active period
                // returns null.
                if (result > 0)
                {
                    return result;
                }
            }
            return null;
        }

        public IEnumerable<FreeRideTime> GetFreeRideTimes()
        {
            return _cacheFreeRideTimes!;
        }

        public async Task RefreshAsync(bool force, CancellationToken cancellationToken,bool silently = false)
        {
            // Cancellation while waiting throws before the try block, so it reaches the caller and
            // Release is not called.
            await _updateSemaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                if (_cacheContract == null)
                {
                    var cache = ReadFromFile();
                    if (cache != null)
                    {
                        Interlocked.Exchange(ref _cacheContract, cache);
                    }
                }

                SecureStorageKeys.ContractsUpdateData? data = await SecureStorageKeys.ContractsUpdateKey.GetDataAsync<SecureStorageKeys.ContractsUpdateData>().ConfigureAwait(false);

                // Contracts are fetched when forced, when nothing is cached, when no update time
                // is stored, or when the stored update time is more than one second old.
                if (force || _cacheContract == null || data == null || (DateTime.UtcNow.Subtract(TimeSpan.FromSeconds(1)) > data.LastUpdatedAt))
                {
                    await HttpPolicy.ExecuteAsync(UpdateContractsFromServerAsync, cancellationToken, silently).ConfigureAwait(false);
                }

                // Free ride times are fetched when forced or when the cache is null, or when no
                // period ends in the future and the last fetch was over a second ago; a list with
                // a future end date is kept as it is.
                if (force || _cacheFreeRideTimes == null || ((_cacheFreeRideTimes.Count == 0 || !_cacheFreeRideTimes.Any(fr => fr.EndDate > DateTimeOffset.UtcNow) ) && _lastFreeRideTimeUpdate < DateTime.UtcNow.Subtract(TimeSpan.FromSeconds(1)) ))
                {
                    await HttpPolicy.ExecuteAsync(UpdateFreeRideTimesFromServerAsync, cancellationToken, silently).ConfigureAwait(false);
                    // Set only after the fetch returns without throwing.
                    _lastFreeRideTimeUpdate = DateTimeOffset.UtcNow;
                }

                // Skipped when either fetch throws, because the exception jumps to the catch
                // block.
                MessagingCenter.Send(Application.Current, AppMessage.ContractsUpdated);

            }
            catch (Exception ex)
            {
                // Errors inside the try are logged and swallowed, so a failed fetch never reaches
                // the caller of RefreshAsync.
                Crashes.Crashes.TrackError(ex);
            }
            finally
            {
                _updateSemaphore.Release();
            }
        }

        private async Task UpdateContractsFromServerAsync(CancellationToken cancellationToken)
        {
            using HttpClient client = await _httpClientProvider.GetClientAsync(cancellationToken);
            if (client == null)
            {
                throw new System.Net.NetworkInformation.NetworkInformationException();
            }

            HttpResponseMessage httpResponse = await client.GetAsync("api/transport/user-contracts", cancellationToken);
            if (!httpResponse.IsSuccessStatusCode)
            {
                throw new Exception(httpResponse.ReasonPhrase ?? "");
            }
            var items = await httpResponse.DeserializeJsonAsAsync<List<UserContractInformation>>();

            // FileMode.Create truncates any earlier file, and the UTF-8 encoding writes no byte
            // order mark, matching ReadFromFile.
            using (var fs = File.Open(FilePaths.CONTRACTS, FileMode.Create))
            using (var sw = new StreamWriter(fs, new UTF8Encoding(false, false)))
            {
                JsonSerializer serializer = new JsonSerializer();
                serializer.Serialize(sw, items);
            }

            // The update time is stored only after the file is written, and the cache is swapped
            // last.
            await SecureStorageKeys.ContractsUpdateKey.SetDataAsync(new SecureStorageKeys.ContractsUpdateData() { LastUpdatedAt = DateTime.UtcNow });
            Interlocked.Exchange(ref _cacheContract, items);
        }

        private async Task UpdateFreeRideTimesFromServerAsync(CancellationToken cancellationToken)
        {
            using HttpClient client = await _httpClientProvider.GetClientAsync(cancellationToken);
            if (client == null)
            {
                throw new System.Net.NetworkInformation.NetworkInformationException();
            }


            HttpResponseMessage httpResponse = await client.GetAsync("api/transport/user-contracts/freeridetimes", cancellationToken);
            if (!httpResponse.IsSuccessStatusCode)
            {
                throw new Exception(httpResponse.ReasonPhrase ?? "");
            }
            var items = await httpResponse.DeserializeJsonAsAsync<List<FreeRideTime>>();

            Interlocked.Exchange(ref _cacheFreeRideTimes, items);
        }

        private List<UserContractInformation>? ReadFromFile()
        {
            if (File.Exists(FilePaths.CONTRACTS))
            {
                using (FileStream fs = File.OpenRead(FilePaths.CONTRACTS))
                using (var sr = new StreamReader(fs, new UTF8Encoding(false, false)))
                using (JsonTextReader reader = new JsonTextReader(sr))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    // A file that fails to deserialize is logged and treated like a missing file.
                    try
                    {
                        return serializer.Deserialize<List<UserContractInformation>>(reader);
                    }
                    catch (Exception ex)
                    {
                        Crashes.Crashes.TrackError(ex);
                        return null;
                    }

                }
            }
            return null;
        }

        public void ClearCache()
        {
            // Only the contract cache is dropped, so the next Get or RefreshAsync rereads the
            // file; free ride times are kept.
            _cacheContract = null;
        }

    }
}
