/*
 * Asks the server to open an access point and reports the outcome as true, false or null, with a
 * ten-second limit on the whole attempt.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using MobileTicket.Forms.Infrastructure.Http;

namespace MobileTicket.Forms.Services.AccessControl
{
    public class AccessControlService : IAccessControlService
    {
        private readonly IProvideHttpClient _httpClientProvider;

        public AccessControlService(IProvideHttpClient httpClientProvider)
        {
            _httpClientProvider = httpClientProvider;
        }

        /// <summary>
        /// Returns true for 200 OK, false for 204 No Content, and null for any other status, a
        /// failed client fetch, or a timeout; for accessTypeId 3 and accessId 42 it posts to
        /// api/access-control/3/42/open with no body.
        /// </summary>
        public async Task<bool?> TryOpenDoorFromNetwork(uint accessId, uint accessTypeId)
        {
            var cancellationTokenSouce = new CancellationTokenSource();
            var tcs = new TaskCompletionSource<bool?>();

            // The continuation's async lambda makes the awaited task finish at its first await, so
            // this line can return while the POST is still running; the outcome is passed on
            // through tcs instead.
            await _httpClientProvider.GetClientAsync(cancellationTokenSouce.Token).ContinueWith(async t =>
            {
                if (t.IsFaulted)
                {
                    tcs.SetResult(null);
                }
                else
                {
                    var response = await t.Result.PostAsync(
                        $"api/access-control/{accessTypeId}/{accessId}/open",
                        null,
                        cancellationTokenSouce.Token);

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        tcs.SetResult(true);
                    }
                    else if (response.StatusCode == HttpStatusCode.NoContent)
                    {
                        tcs.SetResult(false);
                    }
                    else
                    {
                        tcs.SetResult(null);
                    }
                }
            });

            // Races the outcome against a ten-second delay; if the delay wins, the shared token is
            // cancelled so the pending client fetch or POST stops, and null is returned.
            if (await Task.WhenAny(tcs.Task, Task.Delay(TimeSpan.FromSeconds(10))) == tcs.Task)
            {
                return await tcs.Task;
            }
            else
            {
                cancellationTokenSouce.Cancel();
                return null;
            }
        }
    }
}
