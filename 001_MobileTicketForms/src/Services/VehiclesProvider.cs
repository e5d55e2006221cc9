/*
 * Keeps the vehicle list in memory, backed by a JSON file on the device and refreshed from the
 * server. Get returns whatever is cached. RefreshAsync runs one caller at a time: it first fills
 * the memory copy from the file if that copy is empty, then downloads through HttpPolicy when it
 * is forced or the stored update time is stale. UpdateFromServerAsync writes the file, records the
 * update time in secure storage and swaps in the new list. ClearCache drops only the memory copy,
 * so the next refresh reads the file again.
 */
using MobileTicket.Forms.Infrastructure.Http;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Braverix.MTicket.Shared.Vehicle;
using Xamarin.Essentials;
using MobileTicket.Forms.ExtensionMethods;
using MobileTicket.Forms.Configuration;

namespace MobileTicket.Forms.Services
{
    public class VehiclesProvider : IProvideVehicles, ICacheData
    {
        /// <summary>
        /// A single-slot semaphore serializes refreshes. The wait honours cancellation, and the
        /// release sits in finally so that a failed refresh does not block later ones.
        /// </summary>
        private readonly SemaphoreSlim _updateSemaphore = new SemaphoreSlim(1, 1);
        private List<VehicleResult> _cache;
        private readonly IProvideHttpClient _httpClientProvider;

        public VehiclesProvider(IProvideHttpClient httpClientProvider)
        {
            _httpClientProvider = httpClientProvider;
        }

        /// <summary>
        /// This never returns null. Before the first successful load, callers get an empty list.
        /// </summary>
        public IEnumerable<VehicleResult> Get()
        {
            return _cache ?? new List<VehicleResult>();
        }

        public async Task RefreshAsync(bool force, CancellationToken cancellationToken, bool silently = false)
        {
            await _updateSemaphore.WaitAsync(cancellationToken).ConfigureAwait(false);

            try
            {
                // The file is read only when memory is empty, as after startup or ClearCache. A
                // missing file leaves the cache null.
                if (_cache == null)
                {
                    var data = ReadFromFile();

                    if (data != null)
                    {
                        Interlocked.Exchange(ref _cache, data);
                    }
                }

                var lastUpdate = await SecureStorageExtensions.GetDataAsync<SecureStorageKeys.VehicleUpdateData>("MTICKET:VEHICLES_UPDATE").ConfigureAwait(false);

                // A refresh is treated as stale once the last update is more than one second old.
                // For example, with a last update at 12:00:00 and a check at 12:00:02, the
                // comparison is 12:00:01 > 12:00:00, so the download runs.
                if (force || _cache == null || lastUpdate == null || DateTime.UtcNow.Subtract(TimeSpan.FromSeconds(1)) > lastUpdate.LastUpdatedAt)
                {
                    await HttpPolicy.ExecuteAsync(UpdateFromServerAsync, cancellationToken, silently).ConfigureAwait(false);

                    // After the download, the file is read back, and when it exists it replaces
                    // the list that UpdateFromServerAsync already set.
                    var newData = ReadFromFile();

                    if (newData != null)
                    {
                        Interlocked.Exchange(ref _cache, newData);
                    }
                }
            }
            finally
            {
                _updateSemaphore.Release();
            }
        }

        private async Task UpdateFromServerAsync(CancellationToken cancellationToken)
        {
            using (var client = await _httpClientProvider.GetClientAsync(cancellationToken))
            {
                if (client == null)
                {
                    throw new System.Net.NetworkInformation.NetworkInformationException();
                }

                var response = await client.GetAsync("api/car", cancellationToken);
                // A non-success status throws here, before the file or the timestamp is touched,
                // so the previous file and update time remain.
                response.EnsureSuccessStatusCode();
                var items = await response.DeserializeJsonAsAsync<List<VehicleResult>>();

                // FileMode.Create truncates any earlier file. The data is written as UTF-8 without
                // a byte-order mark, matching ReadFromFile.
                using (var stream = File.Open(FilePaths.VEHICLES, FileMode.Create))
                using (var writer = new StreamWriter(stream, encoding: new UTF8Encoding(false)))
                {
                    new JsonSerializer().Serialize(writer, items);
                }

                // The timestamp is stored only after the file has been written, so a failed write
                // does not mark the data as fresh.
                await SecureStorageExtensions.SetDataAsync("MTICKET:VEHICLES_UPDATE",
                new SecureStorageKeys.VehicleUpdateData { LastUpdatedAt = DateTime.UtcNow });

                Interlocked.Exchange(ref _cache, items);
            }
        }

        private List<VehicleResult> ReadFromFile()
        {
            // Returning null when there is no file tells callers to keep their current cache.
            if (File.Exists(FilePaths.VEHICLES))
            {
                using (var stream = File.OpenRead(FilePaths.VEHICLES))
                using (var sr = new StreamReader(stream, encoding: new UTF8Encoding(false)))
                using (var jsonTextReader = new JsonTextReader(sr))
                {
                    var serializer = new JsonSerializer();

                    return serializer.Deserialize<List<VehicleResult>>(jsonTextReader);
                }
            }

            return null;
        }

        public void ClearCache()
        {
            // Neither the file nor the stored timestamp is removed.
            _cache = null;
        }
    }
}
