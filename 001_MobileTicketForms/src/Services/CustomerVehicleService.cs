/*
 * Registers and deletes the customer's vehicles through the car endpoint and reads the vehicle
 * list from the vehicles provider. After a successful change it forces a refresh of the vehicles,
 * then of parking activations, and only then sends VehicleCreated or VehicleDeleted, so listeners
 * react to refreshed data.
 */
using MobileTicket.Forms.Infrastructure.Http;
using MobileTicket.Forms.Messages;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Braverix.MTicket.Shared.Vehicle;
using Xamarin.Forms;

namespace MobileTicket.Forms.Services
{
    public class CustomerVehicleService : ICustomerVehicleService
    {
        private readonly IProvideHttpClient _httpClientProvider;
        private readonly IProvideVehicles _vehiclesProvider;
        private readonly IParkingActivationsProvider _parkingActivationsProvider;

        public CustomerVehicleService(IProvideHttpClient httpClientProvider, IProvideVehicles vehiclesProvider, IParkingActivationsProvider parkingActivationsProvider)
        {
            _httpClientProvider = httpClientProvider;
            _vehiclesProvider = vehiclesProvider;
            _parkingActivationsProvider = parkingActivationsProvider;
        }

        public async Task RegisterVehicleAsync(RegisterVehicleRequest request, CancellationToken cancellationToken)
        {
            using HttpClient client = await _httpClientProvider.GetClientAsync(cancellationToken);
            if (client == null)
            {
                throw new System.Net.NetworkInformation.NetworkInformationException();
            }

            var response = await client.PostAsync("api/car", JsonContent.Of(request), cancellationToken);
            // EnsureSuccessStatusCode throws on a non-2xx status, so a failed registration
            // refreshes and announces nothing.
            response.EnsureSuccessStatusCode();

            // Both refreshes are forced and awaited in order, and an exception from either one
            // skips the message.
            await _vehiclesProvider.RefreshAsync(true, cancellationToken, false);
            await _parkingActivationsProvider.RefreshAsync(true, cancellationToken, false);

            MessagingCenter.Send(Application.Current, AppMessage.VehicleCreated);
        }

        public IEnumerable<VehicleResult> GetVehicleList()
        {

            // Returns whatever the vehicles provider holds, without a server call.
            return _vehiclesProvider.Get();
        }

        public async Task DeleteVehicle(int vehicleId, CancellationToken cancellationToken)
        {
            using HttpClient client = await _httpClientProvider.GetClientAsync(cancellationToken);
            if (client == null)
            {
                throw new System.Net.NetworkInformation.NetworkInformationException();
            }

            // The id is sent in the query string, and the request has no body.
            var response = await client.DeleteAsync($"api/car?id={vehicleId}", cancellationToken);
            response.EnsureSuccessStatusCode();

            // Follows the same order as registration: vehicles, then parking activations, then the
            // message.
            await _vehiclesProvider.RefreshAsync(true, cancellationToken, false);
            await _parkingActivationsProvider.RefreshAsync(true, cancellationToken, false);

            MessagingCenter.Send(Application.Current, AppMessage.VehicleDeleted);
        }
    }
}
