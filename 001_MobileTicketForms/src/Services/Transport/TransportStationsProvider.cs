/*
 * Keeps the transport stations configuration in memory, backed by a JSON file and a secure-storage
 * record of the last version and update time. RefreshAsync loads the file when memory is empty. It
 * downloads when nothing is cached, and it downloads again when forced or when the record is
 * missing or more than a day old, then reloads from the file. It then posts TravelStationsLoaded.
 * UpdateFromServerAsync sends the known version, writes the file and record when content comes
 * back, and otherwise only refreshes the timestamp. A semaphore keeps file writes and reads apart,
 * and RefreshAsync reports exceptions through TrackError instead of throwing them.
 */
using MobileTicket.Forms.Configuration;
using MobileTicket.Forms.ExtensionMethods;
using MobileTicket.Forms.Infrastructure.Http;
using MobileTicket.Forms.Messages;
using Newtonsoft.Json;
using Polly;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using static Microsoft.AppCenter.Crashes.Crashes;

namespace MobileTicket.Forms.Services.Transport
{
    /// <inheritdoc cref="ITransportStationProvider"/>
    public class TransportStationsProvider : ITransportStationProvider
    {
        /// <summary>
        /// Replaced as a whole reference through Interlocked.Exchange, so readers see either the
        /// old or the new object.
        /// </summary>
        private TransportStationsConfigurationVersion _cache;
        private readonly IProvideHttpClient            _httpClientProvider;
        private readonly SemaphoreSlim                 _updateContentSemaphore = new SemaphoreSlim(initialCount: 1, maxCount: 1);

        public TransportStationsProvider(IProvideHttpClient httpClientProvider)
        {
            _httpClientProvider = httpClientProvider;
        }

        /// <summary>
        /// Returns null until a refresh or a file load has set the cache.
        /// </summary>
        public TransportStationsConfigurationVersion Get()
        {
            return _cache;
        }

        /// <summary>
        /// Update trasport stations if needed.
        /// Refresh is performed when more than 1 day elapsed since last update.
        /// </summary>
        /// <param name="force">Force refresh.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public async Task RefreshAsync(bool force, CancellationToken cancellationToken, bool silently = false)
        {
            try
            {
                // The file on disk is tried before any network call; if it is present and
                // readable, the later steps see a non-null cache.
                if (_cache == null)
                {
                    var cachedFileData = ReadFromFile();
                    if (cachedFileData != null)
                        Interlocked.Exchange(ref _cache, cachedFileData);
                }

                // Fetch last cached data informations version and date
                // Date must be used to know if we need to peform a server request
                var transportStationFileInformation = await
                    SecureStorageKeys.TRANSPORT_STATIONS_UPDATE.GetDataAsync<SecureStorageKeys.TransportStationsUpdateData>()
                                      .ConfigureAwait(false);

                // With nothing usable in memory, the stations are downloaded without a version. If
                // the record is also stale, the same call then downloads a second time below.
                if (_cache == null || _cache.Content == null)
                    await HttpPolicy.ExecuteAsync(token => UpdateFromServerAsync(cancellationToken: token), cancellationToken, silently)
                                    .ConfigureAwait(false);

                // Refreshes when forced, when there is no update record or the last update is more
                // than 24 hours old. For example, an update at 08:00 UTC yesterday is refreshed
                // after 08:00 UTC today.
                if (force || transportStationFileInformation == null ||
                    DateTime.UtcNow.Subtract(TimeSpan.FromDays(1)) > transportStationFileInformation.LastUpdatedAt)
                {
                    // Passing the record lets the server see the version already held.
                    await HttpPolicy.ExecuteAsync(token => UpdateFromServerAsync(cancellationToken: token, transportStationFileInformation), cancellationToken, silently)
                                    .ConfigureAwait(false);
                    // Reloading from the file after an empty response returns the previous file
                    // contents, so the cache keeps its earlier data.
                    var cachedFileData = ReadFromFile();
                    if (cachedFileData != null)
                        Interlocked.Exchange(ref _cache, cachedFileData);
                }

                // The message is sent whenever any cache exists, even if nothing new was
                // downloaded.
                if (_cache != null)
                    MessagingCenter.Send(Application.Current, AppMessage.TravelStationsLoaded);
            }
            catch (Exception ex)
            {
                // Every exception, cancellation included, is reported here and not rethrown, so
                // callers cannot tell a failed refresh from a successful one.
                TrackError(ex);
            }
        }

        /// <summary>
        /// Get stations by request server if new version is available
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <param name="transportStationsUpdateData"></param>
        private async Task UpdateFromServerAsync(CancellationToken                         cancellationToken,
                                                 SecureStorageKeys.TransportStationsUpdateData transportStationsUpdateData = null)
        {
            using (var client = await _httpClientProvider.GetClientAsync(cancellationToken))
            {
                if (client == null)
                    throw new System.Net.NetworkInformation.NetworkInformationException();
                // For example, a stored version of 12 gives
                // "api/transport-stations-configuration-version?version=12".
                var url              = transportStationsUpdateData?.Version != null
                                           ? $"api/transport-stations-configuration-version?version={transportStationsUpdateData.Version}"
                                           : "api/transport-stations-configuration-version";
                var response = await client.GetAsync(url, cancellationToken);

                var content  = await response.DeserializeJsonAsAsync<TransportStationsConfigurationVersion>();

                // Only a response that is present and has at least one content item counts as new
                // data.
                if (content != null &&
                    content.Content != null &&
                    content.Content.Any())
                {
                    //Wait that file write operation end so we can read a valid file (will be set to _cache and used)
                    await _updateContentSemaphore.WaitAsync();
                    try
                    {
                        // Written as UTF-8 without a byte order mark; the semaphore keeps
                        // ReadFromFile from reading a half-written file.
                        File.WriteAllText(path: FilePaths.TRANSPORT_STATIONS,
                                          contents: JsonConvert.SerializeObject(content),
                                          encoding: new UTF8Encoding(encoderShouldEmitUTF8Identifier: false));
                    }
                    finally
                    {
                        _updateContentSemaphore.Release();
                    }

                    // The record is written after the file, so its timestamp and version describe
                    // data already on disk.
                    await SecureStorageKeys.TRANSPORT_STATIONS_UPDATE.SetDataAsync(new SecureStorageKeys.TransportStationsUpdateData
                    {
                        LastUpdatedAt = DateTime.UtcNow,
                        Version       = content.Version
                    });
                    Interlocked.Exchange(ref _cache, content);
                }
                else
                {
                    // An empty response still refreshes the timestamp, so the next automatic
                    // refresh waits another day. The known version is kept, or 0 when none is
                    // known.
                    await SecureStorageKeys.TRANSPORT_STATIONS_UPDATE.SetDataAsync(new SecureStorageKeys.TransportStationsUpdateData
                    {
                        LastUpdatedAt = DateTime.UtcNow,
                        Version       = transportStationsUpdateData?.Version ?? 0
                    });
                }

                content = null;
            }
        }

        private TransportStationsConfigurationVersion ReadFromFile()
        {
            TransportStationsConfigurationVersion returnValue = null;

            // This wait is synchronous and blocks the calling thread while a file write holds the
            // semaphore.
            _updateContentSemaphore.Wait();
            try
            {
                // json file is optionnal
                if (File.Exists(FilePaths.TRANSPORT_STATIONS))
                    using (var fileStreem = File.OpenRead(FilePaths.TRANSPORT_STATIONS))
                    using (var streamReader = new StreamReader(fileStreem))
                    using (var jsonReader = new JsonTextReader(streamReader))
                    {
                        returnValue = new JsonSerializer().Deserialize<TransportStationsConfigurationVersion>(jsonReader);
                    }
            }
            catch (Exception ex)
            {
                // A read or parse failure is reported and returns null.
                TrackError(ex);
            } // If file reading failed, fallback standard mode
            finally
            {
                _updateContentSemaphore.Release();
            }
            return returnValue;
        }
    }
}
