/*
 * Returns the list of PMR parking sensors and keeps the last downloaded list in memory for five
 * minutes. A download happens when no sync has succeeded yet, when the cached list is null or
 * empty, or when the last sync is more than five minutes old; otherwise the cached list is
 * returned. A semaphore guards only the swap and read of the list, not the HTTP call.
 */
using MobileTicket.Forms.Infrastructure.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace MobileTicket.Forms.Services.Parking.Pmr
{
    public class PmrParkingService : IPmrParkingService
    {
        private readonly IProvideHttpClient _httpClientProvider;

        /// <summary>
        /// Local time of the last successful download; it stays null until one succeeds.
        /// </summary>
        private DateTime? lastSyncDate;
        private readonly SemaphoreSlim _updateContentSemaphore = new SemaphoreSlim(initialCount: 1, maxCount: 1);
        private List<PmrParkingSensor> _parkings = new List<PmrParkingSensor>();

        public PmrParkingService(IProvideHttpClient httpClientProvider)
        {
            _httpClientProvider = httpClientProvider;
        }

        public async Task<IEnumerable<PmrParkingSensor>> GetPmrParking(CancellationToken cancellationToken)
        {

            // For example, after a sync at 10:00, a call at 10:04 returns the cache and a call at
            // 10:06 downloads again. An empty downloaded list triggers a download on every call.
            if (!lastSyncDate.HasValue ||
                !(_parkings?.Any() ?? false) ||
                DateTime.Now - lastSyncDate > TimeSpan.FromMinutes(5))
            {
                using (HttpClient client = await _httpClientProvider.GetClientAsync(cancellationToken))
                {
                    // With no client available, the method throws before any request is made.
                    if (client == null) throw new System.Net.NetworkInformation.NetworkInformationException();

                    HttpResponseMessage result = await client.GetAsync(requestUri: "api/parking-pmr", cancellationToken: cancellationToken);

                    // A failed status throws with the reason phrase, or an empty message; the
                    // cached list and the sync time stay unchanged.
                    if (!result.IsSuccessStatusCode)
                        throw new Exception(result.ReasonPhrase ?? "");


                    // The request itself runs outside the semaphore, so two concurrent callers can
                    // both download. Only replacing the list is serialized.
                    await _updateContentSemaphore.WaitAsync();
                    try
                    {
                        _parkings = await result.DeserializeJsonAsAsync<List<PmrParkingSensor>>();
                    }
                    finally
                    {
                        _updateContentSemaphore.Release();
                    }

                    lastSyncDate = DateTime.Now;

                    return _parkings;
                }
            }
            else
            {
                // Taking the semaphore makes a cached read wait for any list replacement that is
                // in progress.
                await _updateContentSemaphore.WaitAsync();
                try
                {
                    return _parkings;
                }
                finally
                {
                    _updateContentSemaphore.Release();
                }
            }
        }
    }


}
