/*
 * Client for the server's parking-offer endpoints. It lists offers for an asset and vehicle,
 * recalculates an offer, finds a minimal offer for an amount, fetches an extension offer, and
 * probes the pmrld-contract endpoint with a HEAD request. Each call gets an HTTP client from the
 * provider and throws NetworkInformationException when none is available. The client is disposed
 * afterwards, and EnsureSuccessStatusCode throws HttpRequestException on non-success responses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MobileTicket.Forms.ExtensionMethods;
using MobileTicket.Forms.Infrastructure.Http;
using Braverix.MTicket.Shared.Parking;

namespace MobileTicket.Forms.Services
{
    public class ParkingOfferProvider : IProvideParkingOffer
    {
        private readonly IProvideHttpClient _httpClientProvider;

        private readonly IProvideVehicles _vehicleProvider;

        private readonly IProvideProductConfigurationVersion _productConfigurationVersionProvider;

        public ParkingOfferProvider(IProvideHttpClient httpClientProvider, IProvideProductConfigurationVersion productConfigurationVersionProvider, IProvideVehicles vehicleProvider)
        {
            _httpClientProvider = httpClientProvider;
            _vehicleProvider = vehicleProvider;
            _productConfigurationVersionProvider = productConfigurationVersionProvider;
        }

        /// <summary>
        /// Keeps only offers whose Id the current product configuration maps to a product type, and
        /// drops profiles left with none. It returns an empty list when no configuration is
        /// available. For example, a profile with offers A and B, where only B is known, is
        /// returned holding just B.
        /// </summary>
        public async Task<IEnumerable<Profile>> GetParkingOfferList(string assetUri, int vehicleId, CancellationToken cancellationToken)
        {
            using (var client = await _httpClientProvider.GetClientAsync(cancellationToken))
            {
                if (client == null)
                {
                    throw new System.Net.NetworkInformation.NetworkInformationException();
                }

                var request = $"api/parking-offers?assetUri={assetUri}&vehicle={vehicleId}";

                var result = await client.GetAsync(request, cancellationToken);

                result.EnsureSuccessStatusCode();

                var profiles = await result.DeserializeJsonAsAsync<List<Profile>>();

                var filteredProfiles = new List<Profile>();
                // The product configuration is fetched after the response is parsed; its lookup
                // decides which offers survive.
                var productConfig = await _productConfigurationVersionProvider.GetAsync(cancellationToken);

                if (productConfig != null)
                {
                    foreach (var p in profiles)
                    {
                        var filterdOffers = p.Offers.Where(x => productConfig.GetProductType(x.Id) != null).ToList();
                        
                        if (filterdOffers.Any())
                        {
                            // Profiles from the response are modified in place rather than copied.
                            p.Offers = filterdOffers.ToList();
                            filteredProfiles.Add(p);
                        }
                    }
                }

                return filteredProfiles;
            }
        }

        public async Task<Offer> UpdateParkingOffer(CalculateOfferRequest calculateOfferRequest, CancellationToken cancellationToken)
        {
            using (var client = (await _httpClientProvider.GetClientAsync(cancellationToken)))
            {
                if (client == null)
                {
                    throw new System.Net.NetworkInformation.NetworkInformationException();
                }

                // The request object is sent as JSON, and the server's recalculated offer is
                // returned unchanged.
                var resultOffer = await client.PostAsync("api/parking-offers/updated", JsonContent.Of(calculateOfferRequest), cancellationToken);

                resultOffer.EnsureSuccessStatusCode();

                return await resultOffer.DeserializeJsonAsAsync<Offer>();
            }
        }

        /// <summary>
        /// Asks the server for the minimal offer matching the amount in the request. No filtering
        /// against the product configuration is applied here.
        /// </summary>
        public async Task<Offer> GetMinimalParkingOfferFromAmount(CalculateMinimalOfferRequest calculateOfferRequest, CancellationToken cancellationToken)
        {
            using (var client = (await _httpClientProvider.GetClientAsync(cancellationToken)))
            {
                if (client == null)
                {
                    throw new System.Net.NetworkInformation.NetworkInformationException();
                }

                var resultOffer = await client.PostAsync("api/parking-offers/minimal-parking-offer", JsonContent.Of(calculateOfferRequest), cancellationToken);

                resultOffer.EnsureSuccessStatusCode();

                return await resultOffer.DeserializeJsonAsAsync<Offer>();
            }
        }

        public async Task<Offer> ExtendParkingHourlyOffer(string assetUri, string licensePlate, CancellationToken cancellationToken)
        {
            // Resolves the vehicle id from the locally known vehicles by exact license plate
            // before any network call. First throws InvalidOperationException when no vehicle
            // matches.
            var vehicle = _vehicleProvider.Get().First(x => x.LicensePlate == licensePlate);
            using (var client = (await _httpClientProvider.GetClientAsync(cancellationToken)))
            {
                if (client == null)
                {
                    throw new System.Net.NetworkInformation.NetworkInformationException();
                }

                var serverResponse = await client.GetAsync($"api/parking-offers/extension?assetUri={assetUri}&vehicle={vehicle.Id}", cancellationToken);

                serverResponse.EnsureSuccessStatusCode();

                var calculatedOffer = await serverResponse.DeserializeJsonAsAsync<Offer>();

                return calculatedOffer;
            }
        }
        
        /// <summary>
        /// The HEAD request carries no body. A non-success status throws, 200 returns true, and any
        /// other success status, such as 204, returns false.
        /// </summary>
        public async Task<bool> IsPmrLd(string assetUri, int vehicleId, CancellationToken cancellationToken)
        {
            using (HttpClient client = await _httpClientProvider.GetClientAsync(cancellationToken))
            {
                if (client == null)
                {
                    throw new System.Net.NetworkInformation.NetworkInformationException();
                }

                var result = await client.SendAsync(new HttpRequestMessage(HttpMethod.Head,
                    $"api/parking-offers/pmrld-contract?assetUri={assetUri}&vehicle={vehicleId}"), cancellationToken);

                result.EnsureSuccessStatusCode();

                return result.StatusCode == HttpStatusCode.OK;
            }
        }
    }
}
