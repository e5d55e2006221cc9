/*
 * Fetches one page of the customer's business transactions from the server through the shared HTTP
 * policy.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.ExtensionMethods;
using MobileTicket.Forms.Infrastructure.Http;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MobileTicket.Forms.Localisation;

namespace MobileTicket.Forms.Services
{
    public class TransactionHistoryProvider : IProvideTransactionHistory
    {
        public TransactionHistoryProvider(IProvideHttpClient httpClientProvider)
        {
            _httpClientProvider = httpClientProvider;
        }

        public async Task<IEnumerable<CustomerTransaction>> Get(int skip = 0, int take = 10)
        {
            // Stays null unless the delegate finishes, and is also null when the server answers
            // with a non-success status.
            List<CustomerTransaction> result = null;
            
            await HttpPolicy.ExecuteAsync(async () =>
            {
                // Callers cannot cancel this; the request always runs with CancellationToken.None.
                result = await GetFromServerAsync(CancellationToken.None, skip, take);
            });

            return result;
        }
        
        private async Task<List<CustomerTransaction>> GetFromServerAsync(CancellationToken cancellationToken, int skip = 0, int take = 10)
        {
            // With skip 20 and take 10 the request is api/business-transactions?skip=20&take=10,
            // the third page of ten.
            var url = string.Format("api/business-transactions?skip={0}&take={1}", skip, take);

            using (var client = await _httpClientProvider.GetClientAsync(cancellationToken))
            {
                // Without a client, a NetworkInformationException is thrown inside the policy
                // delegate instead of returning null.
                if (client == null)
                {
                    throw new NetworkInformationException();
                }
                
                var response = await client.GetAsync(url, cancellationToken);
                if (response.IsSuccessStatusCode)
                {
                    return await response.DeserializeJsonAsAsync<List<CustomerTransaction>>();
                }
            }
                
            return null;
        }

        private readonly IProvideHttpClient _httpClientProvider;
        private readonly SemaphoreSlim _updateSemaphore = new SemaphoreSlim(1, 1);
    }
}
