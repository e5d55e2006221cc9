/*
 * Keeps the current bike-rental ticket in an in-memory field backed by a JSON file and refreshes
 * both from the server. Get fills the field lazily from the file. RefreshAsync allows one refresh
 * at a time and downloads the ticket. It then overwrites the file and swaps the field, or writes
 * JSON null and clears the field when the server replies 204. Refresh errors are reported to App
 * Center Crashes and swallowed, so callers simply keep the previous ticket. ClearCache drops only
 * the in-memory copy, and the next Get rereads the file.
 */
using MobileTicket.Forms.Configuration;
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Infrastructure.Http;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace MobileTicket.Forms.Services
{
    public class BikeRentalTicketActivationsProvider : IProvideBikeRentalTicketActivations, ICacheData
    {
        private readonly IProvideHttpClient _httpClientProvider;

        private readonly SemaphoreSlim _updateContentSemaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Serializes refreshes: a second RefreshAsync waits until the first releases the
        /// semaphore.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim _updateSemaphore = new System.Threading.SemaphoreSlim(1, 1);

        private BikeRentalTicketProductModel _cache;

        public BikeRentalTicketActivationsProvider(IProvideHttpClient httpClientProvider)
        {
            _httpClientProvider = httpClientProvider;
        }

        public BikeRentalTicketProductModel Get()
        {
            if (_cache == null)
            {
                var modelFromFile = ReadFromFile();
                // Stores the file model only if no other thread filled the cache in the meantime.
                // A missing file leaves the cache null, so the next Get reads the file again.
                Interlocked.CompareExchange(ref _cache, modelFromFile, null);
            }

            return _cache;
        }

        private BikeRentalTicketProductModel ReadFromFile()
        {
            if (System.IO.File.Exists(FilePaths.BIKE_RENTAL_TICKET_CURRENT))
            {
                using (var fs = System.IO.File.OpenRead(FilePaths.BIKE_RENTAL_TICKET_CURRENT))
                using (var sr = new StreamReader(fs, new UTF8Encoding(false)))
                using (var reader = new JsonTextReader(sr))
                {
                    var serializer = new JsonSerializer();

                    return serializer.Deserialize<BikeRentalTicketProductModel>(reader);
                }
            }

            // Also reached in effect when the file holds the JSON literal null, because
            // deserializing it returns null.
            return null;
        }

        public async Task RefreshAsync(CancellationToken cancellationToken, bool silently = false)
        {
            // The wait sits outside the try, so a cancellation while waiting throws before
            // acquiring the semaphore and never reaches the Release in finally.
            await _updateSemaphore.WaitAsync(cancellationToken);
            try
            {
                await HttpPolicy.ExecuteAsync(UpdateFromServerAsync, cancellationToken);
            }
            catch (Exception ex)
            {
                // Every failure, including cancellation during the request, is logged here and not
                // rethrown; the file and the cache keep whatever they held.
                Crashes.TrackError(ex);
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
                    throw new NetworkInformationException();
                }

                var response = await client.GetAsync("api/bike-rental/ticket", cancellationToken);

                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(response.ReasonPhrase ?? "");
                }

                // A 204 reply passes the success check above and means there is no ticket, so the
                // stored ticket is erased rather than deserialized.
                if (response.StatusCode == HttpStatusCode.NoContent)
                {
                    using (var fs = System.IO.File.Open(MobileTicket.Forms.Configuration.FilePaths.BIKE_RENTAL_TICKET_CURRENT, FileMode.Create))
                    using (var sw = new StreamWriter(fs, new UTF8Encoding(false)))
                    {
                        var serializer = new JsonSerializer();

                        // Writes the JSON literal null, which ReadFromFile later reads back as a
                        // null model, matching the cleared cache.
                        serializer.Serialize(sw, null);
                        Interlocked.Exchange(ref _cache, null);

                        return;
                    }
                }

                var content = await response.DeserializeJsonAsAsync<BikeRentalTicket>();

                // A null body on a non-204 success leaves both the file and the cache unchanged.
                if (content != null)
                {
                    // Maps the server's UserId to Identity and copies the PIN and validity window
                    // as they are.
                    var result = new BikeRentalTicketProductModel
                    {
                        Pin = content.Pin,
                        Identity = content.UserId,
                        StartValidityDate = content.StartValidityDate,
                        EndValidityDate = content.EndValidityDate,
                    };

                    // FileMode.Create truncates any previous ticket file before the new JSON is
                    // written.
                    using (var fs = System.IO.File.Open(FilePaths.BIKE_RENTAL_TICKET_CURRENT, FileMode.Create))
                    using (var sw = new StreamWriter(fs, new UTF8Encoding(false)))
                    {
                        var serializer = new JsonSerializer();

                        serializer.Serialize(sw, result);
                        // The cache is swapped only after serialization to the file completes, so
                        // memory does not get ahead of the file.
                        Interlocked.Exchange(ref _cache, result);

                        return;
                    }
                }
            }
        }

        public void ClearCache()
        {
            _cache = null;
        }

        /// <summary>
        /// Shape of the JSON body returned by the ticket endpoint, used only for deserialization
        /// before mapping to the product model.
        /// </summary>
        public class BikeRentalTicket
        {
            public string UserId { get; set; }
            public string Pin { get; set; }
            public DateTimeOffset StartValidityDate { get; set; }
            public DateTimeOffset EndValidityDate { get; set; }
        }
    }
}
