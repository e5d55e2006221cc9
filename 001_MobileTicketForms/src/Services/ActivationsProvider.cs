/*
 * Keeps the current ticket activations in memory and mirrors them to an encrypted JSON file at
 * FilePaths.ACTIVATIONS. The list is filled either from that file or from the server endpoint
 * api/transport/contract-activation/currents. Each write path first builds a new list and drops
 * entries whose ValidUntil plus the display-after-expiration duration has already passed. It then
 * stores the encrypted JSON and swaps the new list into _cache with Interlocked.Exchange, so a
 * reader holds either the old list object or the new one. Server refreshes are serialized by
 * _updateSemaphore, and local edits are serialized by _updateContentSemaphore.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using MobileTicket.Forms.Configuration;
using MobileTicket.Forms.Infrastructure.Http;
using Newtonsoft.Json;
using Braverix.MTicket.Shared.Transport;

namespace MobileTicket.Forms.Services
{
    public class ActivationsProvider : IProvideActivations, ICacheData, IProvideActivationDate
    {
        private readonly IProvideActivationDiplayInformation _activationDisplayInformationProvider;
        private readonly ICypherFileService _cypherFileService;
        /// <summary>
        /// Maps each activation id to the local time (DateTimeOffset.Now) at which AddActivation
        /// received it. The map is never persisted, so it starts empty in every process and
        /// Get(long) returns null for anything added earlier.
        /// </summary>
        private readonly IDictionary<long, DateTimeOffset> _activationDateByActivationId = new Dictionary<long, DateTimeOffset>();
        /// <summary>
        /// Holds the activation list, and null means nothing has been loaded. The writers in this
        /// class never edit this list in place: they copy it, change the copy and swap the whole
        /// reference.
        /// </summary>
        private List<ProductActivationResult> _cache;
        /// <summary>
        /// Serializes ClearExpired, AddActivation and both UpdateActivation overloads, so their
        /// copy, prune, store and swap sequences cannot interleave.
        /// </summary>
        private readonly SemaphoreSlim _updateContentSemaphore = new SemaphoreSlim(1, 1);
        private readonly IProvideHttpClient _httpClientProvider;
        /// <summary>
        /// Serializes RefreshAsync calls. It is separate from _updateContentSemaphore, so a refresh
        /// and a local edit can run at the same time.
        /// </summary>
        private readonly SemaphoreSlim _updateSemaphore = new SemaphoreSlim(1, 1);

        public ActivationsProvider(IProvideActivationDiplayInformation activationDisplayInformationProvider,
            ICypherFileService cypherFileService,
            IProvideHttpClient httpClientProvider)
        {
            _activationDisplayInformationProvider = activationDisplayInformationProvider;
            _cypherFileService = cypherFileService;
            _httpClientProvider = httpClientProvider;
        }

        /// <summary>
        /// Loads from the encrypted file when the cache is null or empty. Entries read here are not
        /// pruned for expiry. CompareExchange installs the file contents only if _cache is still
        /// null, so an existing empty list stays and a list set by another thread in the meantime
        /// wins. Returns null when nothing is cached and the file is missing or unreadable.
        /// </summary>
        public IEnumerable<ProductActivationResult> Get()
        {
            if (_cache == null || !_cache.Any())
            {
                var readFromFile = ReadFromFile();
                Interlocked.CompareExchange(ref _cache, readFromFile, null);
            }

            return _cache;
        }

        /// <summary>
        /// Fills a null cache from the file, then queries the server when force is true or the
        /// cache is still null after that step. Exceptions inside the try are reported through
        /// Crashes.TrackError and swallowed, so the caller cannot tell that a refresh failed.
        /// </summary>
        public async Task RefreshAsync(bool force, CancellationToken cancellationToken, bool silently = false)
        {
            // The wait is outside the try, so a cancellation here reaches the caller without
            // releasing a semaphore that was never taken.
            await _updateSemaphore.WaitAsync(cancellationToken).ConfigureAwait(false);

            try
            {
                if (_cache == null)
                {
                    var activations = ReadFromFile();
                    if (activations != null)
                    {
                        // For example, with a display duration of 2 hours, an entry valid until
                        // 10:00 UTC is kept until 12:00 UTC and removed after that.
                        activations.RemoveAll(x => x.ValidUntil.Add(_activationDisplayInformationProvider.DisplayTicketAfterExpirationDuration) < DateTimeOffset.UtcNow);
                        Interlocked.Exchange(ref _cache, activations);
                    }
                }

                // When the file produced a list, the server is contacted only if force is true.
                if (force || _cache == null)
                {
                    // UpdateFromServerAsync runs through HttpPolicy with the caller's token. Its
                    // exceptions end up in the catch below.
                    await HttpPolicy.ExecuteAsync(UpdateFromServerAsync, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                // The cache keeps whatever it held before the failure.
                Crashes.TrackError(e);
            }
            finally
            {
                _updateSemaphore.Release();
            }
        }

        /// <summary>
        /// Rewrites the cache and the file without expired entries. Each entry is copied into a new
        /// object, so the list already returned by Get is unchanged until the swap. A null cache
        /// gives an empty list, which is then stored and cached.
        /// </summary>
        public void ClearExpired()
        {
            _updateContentSemaphore.Wait();
            try
            {
                var newList = _cache?.Select(x => new ProductActivationResult
                    {
                        ProductId = x.ProductId,
                        ActivationId = x.ActivationId,
                        ActivatedAt = x.ActivatedAt,
                        ValidUntil = x.ValidUntil,
                        Name = x.Name,
                        ContractId = x.ContractId,
                        PassengerCount = x.PassengerCount,
                        Barcode = x.Barcode,
                        BarcodeExpirationDate = x.BarcodeExpirationDate,
                        RemainingActivationCount = x.RemainingActivationCount
                    }).ToList()
                    ?? new List<ProductActivationResult>();

                newList.RemoveAll(x => x.ValidUntil.Add(_activationDisplayInformationProvider.DisplayTicketAfterExpirationDuration) < DateTimeOffset.UtcNow);
                // The file is written before the swap. If StoreEncrypted throws, _cache keeps the
                // old list and finally still releases the semaphore.
                _cypherFileService.StoreEncrypted(FilePaths.ACTIVATIONS, JsonConvert.SerializeObject(newList));
                Interlocked.Exchange(ref _cache, newList);
            }
            finally
            {
                _updateContentSemaphore.Release();
            }
        }

        /// <summary>
        /// Returns the decrypted list, or null when the file is absent, when decryption yields
        /// null, or when any step throws (the error is reported). A null decryption result resets
        /// the file to an empty JSON array, so the next read returns an empty list instead of null.
        /// </summary>
        private List<ProductActivationResult> ReadFromFile()
        {
            try
            {
                if (!File.Exists(FilePaths.ACTIVATIONS))
                {
                    return null;
                }

                var content = _cypherFileService.ReadEncrypted(FilePaths.ACTIVATIONS);
                if (content == null)
                {
                    _cypherFileService.StoreEncrypted(FilePaths.ACTIVATIONS, JsonConvert.SerializeObject(new List<ProductActivationResult>()));
                    return null;
                }

                return JsonConvert.DeserializeObject<List<ProductActivationResult>>(content);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return null;
            }
        }

        /// <summary>
        /// Appends the activation by reference to a copy of the cache, prunes expired entries,
        /// persists and swaps. A new activation that is already past its display window is pruned
        /// straight away.
        /// </summary>
        public void AddActivation(ProductActivationResult activation)
        {
            _updateContentSemaphore.Wait();
            try
            {
                var newList = _cache?.Select(x => new ProductActivationResult
                        {
                            ProductId = x.ProductId,
                            ActivationId = x.ActivationId,
                            ActivatedAt = x.ActivatedAt,
                            ValidUntil = x.ValidUntil,
                            Name = x.Name,
                            ContractId = x.ContractId,
                            PassengerCount = x.PassengerCount,
                            Barcode = x.Barcode,
                            BarcodeExpirationDate = x.BarcodeExpirationDate,
                            RemainingActivationCount = x.RemainingActivationCount
                        }).ToList()
                    ?? new List<ProductActivationResult>();
                newList.Add(activation);
                newList.RemoveAll(x => x.ValidUntil.Add(_activationDisplayInformationProvider.DisplayTicketAfterExpirationDuration) < DateTimeOffset.UtcNow);

                _cypherFileService.StoreEncrypted(FilePaths.ACTIVATIONS, JsonConvert.SerializeObject(newList));
                Interlocked.Exchange(ref _cache, newList);
                // Runs only after a successful store. It is recorded even when the activation was
                // just pruned, and it overwrites any earlier time for the same id.
                _activationDateByActivationId[(long) activation.ActivationId] = DateTimeOffset.Now;
            }
            finally
            {
                _updateContentSemaphore.Release();
            }
        }

        /// <summary>
        /// Copies the fields of an add-passenger result onto one cached activation; Name and
        /// ActivationId keep their old values. First throws InvalidOperationException when the id
        /// is absent, which includes a null cache because the copy is then empty. In that case
        /// nothing is stored and finally releases the semaphore.
        /// </summary>
        public void UpdateActivation(long activationId, AddPassengerToProductResult updateData)
        {
            _updateContentSemaphore.Wait();
            try
            {
                var newList = _cache?.Select(x => new ProductActivationResult
                        {
                            ProductId = x.ProductId,
                            ActivationId = x.ActivationId,
                            ActivatedAt = x.ActivatedAt,
                            ValidUntil = x.ValidUntil,
                            Name = x.Name,
                            ContractId = x.ContractId,
                            PassengerCount = x.PassengerCount,
                            Barcode = x.Barcode,
                            BarcodeExpirationDate = x.BarcodeExpirationDate,
                            RemainingActivationCount = x.RemainingActivationCount
                        }).ToList()
                    ?? new List<ProductActivationResult>();

                var productActivation = newList.First(x => x.ActivationId == activationId);
                productActivation.ActivatedAt = updateData.ActivatedAt;
                productActivation.Barcode = updateData.Barcode;
                productActivation.BarcodeExpirationDate = updateData.BarcodeExpirationDate;
                productActivation.ContractId = updateData.ContractId;
                productActivation.PassengerCount = updateData.PassengerCount;
                productActivation.ProductId = updateData.ProductId;
                productActivation.RemainingActivationCount = updateData.RemainingActivationCount;
                productActivation.ValidUntil = updateData.ValidUntil;
                
                newList.RemoveAll(x => x.ValidUntil.Add(_activationDisplayInformationProvider.DisplayTicketAfterExpirationDuration) < DateTimeOffset.UtcNow);
                _cypherFileService.StoreEncrypted(FilePaths.ACTIVATIONS, JsonConvert.SerializeObject(newList));
                Interlocked.Exchange(ref _cache, newList);
            }
            finally
            {
                _updateContentSemaphore.Release();
            }
        }

        /// <summary>
        /// Same update from a full activation result, and Name is again not copied. This overload
        /// requires a loaded cache: with _cache null, Select throws ArgumentNullException before
        /// anything is stored.
        /// </summary>
        public void UpdateActivation(long activationId, ProductActivationResult updateData)
        {
            _updateContentSemaphore.Wait();
            try
            {
                var newList = _cache.Select(x => new ProductActivationResult
                    {
                        ProductId = x.ProductId,
                        ActivationId = x.ActivationId,
                        ActivatedAt = x.ActivatedAt,
                        ValidUntil = x.ValidUntil,
                        Name = x.Name,
                        ContractId = x.ContractId,
                        PassengerCount = x.PassengerCount,
                        Barcode = x.Barcode,
                        BarcodeExpirationDate = x.BarcodeExpirationDate,
                        RemainingActivationCount = x.RemainingActivationCount
                    }).ToList();

                var productActivation = newList.First(x => x.ActivationId == activationId);
                productActivation.ActivatedAt = updateData.ActivatedAt;
                productActivation.Barcode = updateData.Barcode;
                productActivation.BarcodeExpirationDate = updateData.BarcodeExpirationDate;
                productActivation.ContractId = updateData.ContractId;
                productActivation.PassengerCount = updateData.PassengerCount;
                productActivation.ProductId = updateData.ProductId;
                productActivation.RemainingActivationCount = updateData.RemainingActivationCount;
                productActivation.ValidUntil = updateData.ValidUntil;

                newList.RemoveAll(x => x.ValidUntil.Add(_activationDisplayInformationProvider.DisplayTicketAfterExpirationDuration) < DateTimeOffset.UtcNow);
                _cypherFileService.StoreEncrypted(FilePaths.ACTIVATIONS, JsonConvert.SerializeObject(newList));
                Interlocked.Exchange(ref _cache, newList);
            }
            finally
            {
                _updateContentSemaphore.Release();
            }
        }

        /// <summary>
        /// Returns the time the activation was passed to AddActivation in this process, or null
        /// when it was not.
        /// </summary>
        public DateTimeOffset? Get(long activationId)
        {
            if (_activationDateByActivationId.ContainsKey(activationId))
                return _activationDateByActivationId[activationId];
            return null;
        }

        /// <summary>
        /// Drops only the in-memory list. The encrypted file and the activation-date map are kept,
        /// so the next Get or RefreshAsync reloads from the file.
        /// </summary>
        public void ClearCache()
        {
            _cache = null;
        }

        /// <summary>
        /// Fetches the current activations, prunes expired ones, persists them and swaps them in. A
        /// missing client throws NetworkInformationException, and a non-success status throws with
        /// the reason phrase. Both leave the cache and the file unchanged.
        /// </summary>
        private async Task UpdateFromServerAsync(CancellationToken cancellationToken)
        {
            // The client obtained from the provider is disposed when this call ends.
            using (var client = await _httpClientProvider.GetClientAsync(cancellationToken))
            {
                if (client is null)
                {
                    throw new NetworkInformationException();
                }

                var response = await client.GetAsync("api/transport/contract-activation/currents", cancellationToken).ConfigureAwait(false);

                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(response.ReasonPhrase ?? string.Empty);
                }

                var list = await response.DeserializeJsonAsAsync<List<ProductActivationResult>>().ConfigureAwait(false);
                list.RemoveAll(x => x.ValidUntil.Add(_activationDisplayInformationProvider.DisplayTicketAfterExpirationDuration) < DateTimeOffset.UtcNow);
                _cypherFileService.StoreEncrypted(FilePaths.ACTIVATIONS, JsonConvert.SerializeObject(list));
                Interlocked.Exchange(ref _cache, list);
            }
        }
    }
}
