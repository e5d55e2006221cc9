/*
 * Fetches bike-rental data from the server, taking a fresh HttpClient from the provider for each
 * call and disposing it afterwards. Only the station list is cached in memory, along with the time
 * of its last successful download. The other three calls go to the server every time. Every call
 * throws NetworkInformationException when the provider returns no client, and throws a plain
 * Exception carrying the reason phrase when the status is not a success.
 */
using MobileTicket.Forms.Infrastructure.Http;
using Braverix.MTicket.Shared.BikeRental;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;

namespace MobileTicket.Forms.Services
{
    public class BikeRentalService : IBikeRentalService
    {
        private readonly IProvideHttpClient _httpClientProvider;

        /// <summary>
        /// Starts as an empty list rather than null, so the Any() check in the staleness test works
        /// before the first download.
        /// </summary>
        private List<BikeRentalStation> _stations = new List<BikeRentalStation>();
        /// <summary>
        /// Local time of the last successful station download, or null until the first one
        /// succeeds.
        /// </summary>
        private DateTime? lastSyncDate;

        public BikeRentalService(IProvideHttpClient httpClientProvider)
        {
            _httpClientProvider = httpClientProvider;
        }

        public async Task<IEnumerable<BikeRentalStation>> GetBikeStations(CancellationToken cancellationToken)
        {
            // Refetches when there has been no sync, when the cached list is empty, or when more
            // than five minutes have passed; for example, a sync at 10:00 is reused at 10:04 and
            // refetched at 10:06. An empty server result therefore forces a new request on the
            // next call.
            if (lastSyncDate == null || !_stations.Any() || (DateTime.Now - lastSyncDate > TimeSpan.FromMinutes(5)))
            {
                using (var client = await _httpClientProvider.GetClientAsync(cancellationToken))
                {
                    if (client == null)
                    {
                        throw new NetworkInformationException();
                    }

                    var response = await client.GetAsync("api/bike-rental/stations", cancellationToken);

                    if (!response.IsSuccessStatusCode)
                    {
                        // ReasonPhrase can be null, so an empty string keeps the exception message
                        // non-null.
                        throw new Exception(response.ReasonPhrase ?? "");
                    }

                    // The list and the sync time change only after deserialization succeeds, so a
                    // failed request leaves the previous cache and its timestamp in place.
                    _stations = await response.DeserializeJsonAsAsync<List<BikeRentalStation>>();
                    lastSyncDate = DateTime.Now;

                    return _stations;
                }
            }
            else
            {
                return _stations;
            }
        }

        public async Task<IEnumerable<Bike>> GetBikes(CancellationToken cancellationToken)
        {
            using (var client = await _httpClientProvider.GetClientAsync(cancellationToken))
            {
                if (client == null)
                {
                    throw new NetworkInformationException();
                }

                var response = await client.GetAsync("api/bike-rental/in-use-bikes", cancellationToken);

                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(response.ReasonPhrase ?? "");
                }

                return await response.DeserializeJsonAsAsync<List<Bike>>();
            }
        }

        public async Task<decimal> GetEstimateRentalAmount(CancellationToken cancellationToken)
        {
            using (var client = await _httpClientProvider.GetClientAsync(cancellationToken))
            {
                if (client == null)
                {
                    throw new NetworkInformationException();
                }

                var response = await client.GetAsync("api/bike-rental/estimate-amount", cancellationToken);

                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(response.ReasonPhrase ?? "");
                }

                return await response.DeserializeJsonAsAsync<decimal>();
            }
        }

        public async Task<bool> IsTicketPending(CancellationToken cancellationToken)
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

                // Any success status other than 200, such as 204 No Content, yields false, so only
                // a 200 response counts as a pending ticket.
                return response.StatusCode == System.Net.HttpStatusCode.OK;
            }
        }
    }
}
