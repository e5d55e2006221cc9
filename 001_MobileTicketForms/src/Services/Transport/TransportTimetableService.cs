/*
 * Fetches the upcoming departures for a set of platforms from the server's timetable endpoint. One
 * GET request is sent per call, and the JSON body is returned as departures only when the status
 * is 200.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MobileTicket.Forms.Configuration;
using MobileTicket.Forms.Infrastructure.Http;
using MobileTicket.Forms.Services.Transport;
using Braverix.MTicket.Shared.Transport;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace MobileTicket.Forms.Services.Transport
{
    public class TransportTimetableService : ITransportTimetableService
    {
        private readonly IProvideHttpClient _httpClientProvider;

        public TransportTimetableService(IProvideHttpClient httpClientProvider)
        {
            _httpClientProvider = httpClientProvider;
        }

        public async Task<IEnumerable<Departure>> GetDeparturesAsync(string[] platformsId, CancellationToken cancellationToken)
        {
            // The client is disposed when the call ends, whether it returns or throws.
            using (var client = await _httpClientProvider.GetClientAsync(cancellationToken))
            {
                if (client == null)
                {
                    // A missing client is reported as a network exception rather than an empty
                    // result.
                    throw new NetworkInformationException();
                }
                
                // Joining the ids makes each one a separate query parameter. For example,
                // ["12","34"] gives "platforms=12&platforms=34". An empty array sends a single
                // empty "platforms=".
                var platformsParams = string.Join("&platforms=", platformsId);
                var response = await client.GetAsync("api/transports/timetable?platforms=" + platformsParams, cancellationToken);

                // Any other status falls through to null instead of throwing.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    return await response.DeserializeJsonAsAsync<IEnumerable<Departure>>();
                }
            }

            return null;
        }
    }
}
