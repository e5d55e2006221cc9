/*
 * Sends activation, passenger and barcode requests to the transport API and keeps the local
 * activation store and contracts in step with the results. Both ActivateAsync overloads and
 * AddPassengerAsync throw when no HTTP client is available or the status is not a success. Only
 * after a success do they write the result into the activations provider and force a contracts
 * refresh. RenewBarcodeAsync instead returns null on no internet, a non-200 status or any
 * exception, and copies a new barcode onto the matching stored activation.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using Braverix.MTicket.Shared.Transport;

namespace MobileTicket.Forms.Services
{
    public class DownloadLink
    {
        public DownloadLink(string url)
        {
            Url = url;
        }

        public string Url { get; set; }
    }

    public class TravelTicketService : ITravelTicketService
    {
        public TravelTicketService(Infrastructure.Http.IProvideHttpClient httpClientProvider,
            IProvideActivations activationsProvider,
            IProvideContracts contractsProvider,
            INetworkService networkService)
        {
            _httpClientProvider = httpClientProvider;
            _activationsProvider = activationsProvider;
            _contractsProvider = contractsProvider;
            _networkService = networkService;
        }

        public async Task<ProductActivationResult> ActivateAsync(ContractActivationRequest request,
            CancellationToken cancellationToken)
        {
            using (var client = await _httpClientProvider.GetClientAsync(cancellationToken))
            {
                if (client == null)
                {
                    throw new NetworkInformationException();
                }
                
                // Activates from a contract request; the product overload below posts to a
                // separate endpoint.
                var response = await client.PostAsync(
                    "api/transport/contract-activation",
                    JsonContent.Of(request), 
                    cancellationToken);
                
                // Throws on a non-success status before anything is added as an activation.
                response.EnsureSuccessStatusCode();
                var activation = await (response).DeserializeJsonAsAsync<ProductActivationResult>();
                _activationsProvider.AddActivation(activation);
                // Passed force true and the caller's token. If this refresh throws or is
                // cancelled, the exception reaches the caller even though the activation is
                // already stored locally.
                await _contractsProvider.RefreshAsync(true, cancellationToken);
                
                return activation;
            }
        }

        public async Task<ProductActivationResult> ActivateAsync(ProductActivationRequest request,
            CancellationToken cancellationToken)
        {
            using (var client = await _httpClientProvider.GetClientAsync(cancellationToken))
            {
                if (client == null)
                {
                    throw new NetworkInformationException();
                }
                
                var response = await client.PostAsync(
                    "api/transport/contract-activation/product",
                    JsonContent.Of(request), 
                    cancellationToken);
                
                // Same order as the contract overload: status check, then store, then a forced
                // contracts refresh.
                response.EnsureSuccessStatusCode();
                var activation = await
                    (response)
                    .DeserializeJsonAsAsync<ProductActivationResult>();

                _activationsProvider.AddActivation(activation);
                await _contractsProvider.RefreshAsync(true, cancellationToken);
                
                return activation;
            }
        }

        public async Task<AddPassengerToProductResult> AddPassengerAsync(
            AddPassengerToProductRequest request, 
            CancellationToken cancellationToken)
        {
            using (var client = await _httpClientProvider.GetClientAsync(cancellationToken))
            {
                if (client == null)
                {
                    throw new NetworkInformationException();
                }
                
                var response = await client.PutAsync(
                    "api/transport/product-passenger",
                    JsonContent.Of(request), 
                    cancellationToken);
            
                response.EnsureSuccessStatusCode();
                var result = await
                    (response)
                    .DeserializeJsonAsAsync<AddPassengerToProductResult>();
            
                // The request's activation id, cast to long, selects which stored activation
                // receives the server's result.
                _activationsProvider.UpdateActivation((long)request.ActivationId, result);
                // The contracts refresh runs after the stored activation is updated, as in both
                // activation methods.
                await _contractsProvider.RefreshAsync(true, cancellationToken);
            
                return result;
            }
        }

        public async Task<BarcodeRenewResult> RenewBarcodeAsync(int activationId,
            CancellationToken cancellationToken)
        {
            // Returns early without touching the network when the network service reports no
            // internet.
            if (!_networkService.HasInternet())
            {
                return null;
            }

            try
            {
                using (var client = await _httpClientProvider.GetClientAsync(cancellationToken))
                {
                    // A null client or any failure in this block, cancellation included, lands in
                    // the catch below and yields null.
                    var response = await client.GetAsync($"api/transport/activations/{activationId}/new-barcode", cancellationToken);
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var res = await (response).DeserializeJsonAsAsync<BarcodeRenewResult>();
                        if (res != null)
                        {
                            // If the activations list is null or lacks this id, only the contracts
                            // refresh runs.
                            var matchingActivation = _activationsProvider.Get()
                                                                         ?.FirstOrDefault(x => x.ActivationId == activationId);
                            if (matchingActivation != null)
                            {
                                // The stored activation is changed in place and then handed to
                                // UpdateActivation under the same id.
                                matchingActivation.Barcode = res.Barcode;
                                matchingActivation.BarcodeExpirationDate = res.BarcodeExpirationDate;
                                _activationsProvider.UpdateActivation((long)activationId, matchingActivation);
                            }
                            await _contractsProvider.RefreshAsync(true, cancellationToken);
                        }
                        // A 200 whose body deserializes to null is returned as null, with no
                        // update and no refresh.
                        return res;
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }

            // Reached for every status other than 200.
            return null;
        }

        readonly Infrastructure.Http.IProvideHttpClient _httpClientProvider;
        readonly IProvideActivations _activationsProvider;
        readonly IProvideContracts _contractsProvider;
        readonly INetworkService _networkService;
    }
}
