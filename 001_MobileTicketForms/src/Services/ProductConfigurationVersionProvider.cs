/*
 * Keeps the current products configuration in memory, backed by a JSON file and a timestamped
 * record in secure storage, and refreshes it from the server. Get returns only what is already
 * held. GetAsync first runs a silent refresh when nothing is held. RefreshAsync loads the file if
 * memory is empty, fetches from the server if it is still empty, then fetches again when forced or
 * when the stored timestamp is over an hour old. UpdateFromServerAsync writes the file, the
 * timestamp record and the memory copy, and a one-slot semaphore stops file writes and reads from
 * overlapping.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using Microsoft.AppCenter.Crashes;
using MobileTicket.Forms.Configuration;
using MobileTicket.Forms.ExtensionMethods;
using MobileTicket.Forms.Infrastructure.Http;
using Newtonsoft.Json;
using Braverix.MTicket.Shared.ConfigVersion;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace MobileTicket.Forms.Services
{
    public class ProductConfigurationVersionProvider : IProvideProductConfigurationVersion
    {
        public ProductConfigurationVersionProvider(IProvideHttpClient httpClientProvider)
        {
            _httpClientProvider = httpClientProvider;
        }
        
        public ProductsConfigurationVersion Get()
        {
            return _cache;
        }

        /// <summary>
        /// Can still return null when neither the file nor the server gave anything, because
        /// RefreshAsync swallows its errors.
        /// </summary>
        public async Task<ProductsConfigurationVersion> GetAsync(CancellationToken cancellationToken)
        {
            if (_cache == null)
            {
                await RefreshAsync(false, cancellationToken, true);
            }

            return _cache;
        }

        public async Task RefreshAsync(bool force, CancellationToken cancellationToken, bool silently = false)
        {
            try
            {
                // A file saved by an earlier run is loaded first, so callers have data even if the
                // network calls below fail.
                if (_cache == null)
                {
                    var cache = ReadFromFile();
                    if (cache != null)
                    {
                        Interlocked.Exchange(ref _cache, cache);
                    }
                }
                
                var updateData = await SecureStorageExtensions.GetDataAsync<SecureStorageKeys.TravelTicketUpdateData>("MTICKET:TRAVEL_TICKET_UPDATE").ConfigureAwait(false);
                if (_cache == null)
                {
                    await HttpPolicy.ExecuteAsync(
                        token => UpdateFromServerAsync(token), 
                        cancellationToken, 
                        silently).ConfigureAwait(false);
                }

                // refresh when forced, or when the stored data is missing or older than 1 hour
                var cacheTimeSpan = TimeSpan.FromHours(1);
                // Example: at 12:00 UTC with LastUpdatedAt 11:30, the cutoff 11:00 is not after
                // it, so the data counts as valid and no fetch happens. With 10:45 the cutoff is
                // later, so the server is asked again with the stored version.
                var isDataValid = !force && updateData != null &&
                                  DateTime.UtcNow.Subtract(cacheTimeSpan) <= updateData.LastUpdatedAt; 
                if (!isDataValid)
                {
                    await HttpPolicy.ExecuteAsync(token => UpdateFromServerAsync(token, updateData), 
                            cancellationToken, 
                            silently)
                        .ConfigureAwait(false);
                
                    // The file is reread after the fetch. When nothing new was written it holds
                    // the previous content, or is absent and the memory copy is left as it was.
                    var cache = ReadFromFile();
                    if (cache != null)
                    {
                        Interlocked.Exchange(ref _cache, cache);
                    }
                }
            }
            catch (Exception exception)
            {
                // Every failure, network or storage, is recorded for crash reporting and not
                // rethrown, so callers keep whatever was cached before.
                Crashes.TrackError(exception);
            }
        }
        
        private async Task UpdateFromServerAsync(CancellationToken cancellationToken, SecureStorageKeys.TravelTicketUpdateData travelTicketUpdateData = null)
        {
            using (var client = await _httpClientProvider.GetClientAsync(cancellationToken))
            {
                if (client == null)
                {
                    throw new NetworkInformationException();
                }

                // With a stored version of 5 the request is
                // api/products-configuration-version?version=5; with no stored version the query
                // is left off.
                var apiUrl = travelTicketUpdateData?.Version != null
                    ? $"api/products-configuration-version?version={travelTicketUpdateData.Version}"
                    : "api/products-configuration-version";
                    
                var response = await client.GetAsync(apiUrl, cancellationToken);
                
                var transportPricing = await (response)
                    .DeserializeJsonAsAsync<ProductsConfigurationVersion>();
                // Only a result with at least one culture entry replaces the file, the stored
                // version and the memory copy.
                if (transportPricing != null && transportPricing.ProductsByCulture.Keys.Any())
                {
                    await _updateContentSemaphore.WaitAsync();
                    try
                    {
                        // Written without a byte order mark, under the same semaphore ReadFromFile
                        // takes, so a read never sees a half-written file.
                        File.WriteAllText(
                            path: FilePaths.TRAVEL_TICKET, 
                            contents: JsonConvert.SerializeObject(transportPricing), 
                            encoding: new System.Text.UTF8Encoding(false, false));
                    }
                    finally
                    {   
                        _updateContentSemaphore.Release();
                    }
                
                    await SecureStorageExtensions.SetDataAsync("MTICKET:TRAVEL_TICKET_UPDATE", new SecureStorageKeys.TravelTicketUpdateData
                    {
                        LastUpdatedAt = DateTime.UtcNow,
                        Version = transportPricing.Version
                    });
                        
                    Interlocked.Exchange(ref _cache, transportPricing);
                }
                else
                {
                    // The timestamp is still renewed, keeping the previous version or 0, so
                    // refreshes in the next hour skip the server even though nothing was saved.
                    await SecureStorageExtensions.SetDataAsync("MTICKET:TRAVEL_TICKET_UPDATE", new SecureStorageKeys.TravelTicketUpdateData
                    {
                        LastUpdatedAt = DateTime.UtcNow,                
                        Version = travelTicketUpdateData?.Version ?? 0
                    });
                }
            }
        }

        private ProductsConfigurationVersion ReadFromFile()
        {
            // A blocking wait, so the caller's thread stalls while a write holds the semaphore.
            _updateContentSemaphore.Wait();

            ProductsConfigurationVersion transportPricing = null;
            try
            {
                if (File.Exists(FilePaths.TRAVEL_TICKET))
                {
                    using (var file = File.OpenRead(FilePaths.TRAVEL_TICKET))
                    using (var reader = new StreamReader(file))
                    using (var jsonReader = new JsonTextReader(reader))
                    {
                        transportPricing = new JsonSerializer().Deserialize<ProductsConfigurationVersion>(jsonReader);
                    }
                }
            }
            catch (Exception exception)
            {
                // A missing or unreadable file yields null rather than an exception.
                Crashes.TrackError(exception);
            }
            finally
            {
                _updateContentSemaphore.Release();
            }

            return transportPricing;
        }

        private ProductsConfigurationVersion _cache;
        private readonly IProvideHttpClient _httpClientProvider;
        private readonly SemaphoreSlim _updateContentSemaphore = new SemaphoreSlim(1, 1);
    }
}
