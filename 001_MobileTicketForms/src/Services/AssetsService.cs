/*
 * Keeps a local JSON copy of the parking assets configuration at FilePaths.PARKING_ASSETS and
 * returns it, refreshing from the server first when needed. An update record in secure storage
 * drives that choice. A full download happens when forced, or when the record or the file is
 * missing. Otherwise a version-specific query runs once the last stamp is more than a second old.
 * _updateContentSemaphore keeps the file write and the file read from overlapping. A response with
 * content replaces the file, while an empty response only re-stamps the update time.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MobileTicket.Forms.ExtensionMethods;
using MobileTicket.Forms.Infrastructure.Http;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Asset = MobileTicket.Forms.Services.Asset;

namespace MobileTicket.Forms.Services
{
    public class AssetsService : IAssetsService
    {
        private readonly IProvideHttpClient _httpClient;
        private readonly SemaphoreSlim _updateContentSemaphore = new SemaphoreSlim(1, 1);

        public AssetsService(IProvideHttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        /// <summary>
        /// Refresh errors propagate to the caller. If no content arrives and no file exists yet,
        /// File.OpenRead throws FileNotFoundException to the caller.
        /// </summary>
        public async Task<AssetsConfigurationVersion> GetLatestAssetsVersion(CancellationToken cancellationToken)
        {
            return await ReadAssetsVersion(cancellationToken);
        }

        /// <summary>
        /// Forces a full download without cancellation and does not read the file.
        /// </summary>
        public async Task RefreshFromServerAsync()
        {
            await UpdateConfigurationVersionIfRequired(CancellationToken.None, true);
        }

        /// <summary>
        /// On corrupt JSON it forces a fresh download and retries once; if the forced download is
        /// also bad the exception propagates to the caller.
        /// </summary>
        private async Task<AssetsConfigurationVersion> ReadAssetsVersion(CancellationToken cancellationToken, bool force = false)
        {
            // Records ownership of the semaphore, so the catch and finally release it at most
            // once.
            var acquired = false;
            try
            {
                await UpdateConfigurationVersionIfRequired(cancellationToken, force);
                // Taken only after the refresh, because UpdateFromServerAsync takes the same
                // semaphore for its write and SemaphoreSlim is not reentrant.
                await _updateContentSemaphore.WaitAsync();
                acquired = true;
                using (var file = File.OpenRead(Configuration.FilePaths.PARKING_ASSETS))
                using (var sr = new StreamReader(file, new UTF8Encoding()))
                using (var reader = new JsonTextReader(sr))
                {
                    return new JsonSerializer().Deserialize<AssetsConfigurationVersion>(reader);
                }
            }
            catch (JsonException) when (!force)
            {
                // Released before recursing so the forced retry can take the semaphore again.
                // Setting acquired to false stops this frame's finally from releasing a second
                // time.
                if (acquired)
                {
                    _updateContentSemaphore.Release();
                    acquired = false;
                }
                return await ReadAssetsVersion(cancellationToken, true);
            }
            finally
            {
                if (acquired)
                {
                    _updateContentSemaphore.Release();
                }
            }
        }

        private async Task UpdateConfigurationVersionIfRequired(CancellationToken cancellationToken, bool force = false)
        {
            // Holds the last update time and version, or null if none was ever stored.
            var currentParkingUpdateData = await SecureStorageExtensions.GetDataAsync<SecureStorageKeys.ParkingAssetsUpdateData>("MTICKET:PARKING_ASSETS_UPDATE");
            var updateParkings = false;
            // ReSharper disable once RedundantAssignment
            string route = null;
            // The first branch is the full download. Otherwise the version query runs when
            // LastUpdatedAt is over one second old: a stamp at 12:00:00 UTC triggers it from just
            // after 12:00:01 onward.
            if (force
                || currentParkingUpdateData == null
                || !File.Exists(Configuration.FilePaths.PARKING_ASSETS))
            {
                updateParkings = true;
                route = "api/assets-configuration-version";
            }
            else if (DateTime.UtcNow.Subtract(TimeSpan.FromSeconds(1)) > currentParkingUpdateData.LastUpdatedAt)
            {
                updateParkings = true;
                route = $"api/assets-configuration-version?version={currentParkingUpdateData.Version}";
            }

            if (updateParkings)
            {
                // The chosen route is captured in the lambda passed to HttpPolicy along with the
                // token.
                await HttpPolicy.ExecuteAsync(token => UpdateFromServerAsync(route, token), cancellationToken);
            }
        }

        private async Task UpdateFromServerAsync(string url, CancellationToken cancellationToken)
        {
            using (var client = await _httpClient.GetClientAsync(cancellationToken))
            {
                if (client is null)
                {
                    throw new NetworkInformationException();
                }

                var response = await client.GetAsync(url, cancellationToken);
                var result = await response.DeserializeJsonAsAsync<AssetsConfigurationVersion>();

                // Only a result with non-empty Content replaces the file and records the server's
                // version.
                if (result != null && result.Content.Any())
                {
                    await _updateContentSemaphore.WaitAsync();
                    try
                    {
                        // Written under the semaphore, so a read in ReadAssetsVersion cannot run
                        // during the write.
                        File.WriteAllText(Configuration.FilePaths.PARKING_ASSETS, JsonConvert.SerializeObject(result));
                    }
                    finally
                    {
                        _updateContentSemaphore.Release();
                    }
                    // Stamped in UTC after the write, to match the DateTime.UtcNow comparison in
                    // UpdateConfigurationVersionIfRequired.
                    await SecureStorageExtensions.SetDataAsync("MTICKET:PARKING_ASSETS_UPDATE", new SecureStorageKeys.ParkingAssetsUpdateData { LastUpdatedAt = DateTime.UtcNow, Version = result.Version });
                }
                else
                {
                    // With no new content, the stored version is kept (0 if none) and only the
                    // timestamp moves forward. The next versioned query therefore waits at least
                    // another second.
                    var currentPriceVersion = await SecureStorageExtensions.GetDataAsync<SecureStorageKeys.ParkingAssetsUpdateData>("MTICKET:PARKING_ASSETS_UPDATE");
                    await SecureStorageExtensions.SetDataAsync("MTICKET:PARKING_ASSETS_UPDATE",
                        new SecureStorageKeys.ParkingAssetsUpdateData { LastUpdatedAt = DateTime.UtcNow, Version = currentPriceVersion?.Version ?? 0 });
                }
            }
        }
    }
}
