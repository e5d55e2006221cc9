using System.Threading.Tasks;
using MobileTicket.Forms.Services;
using MobileTicket.Forms.Util;
using Newtonsoft.Json;

namespace MobileTicket.Forms.ExtensionMethods
{
    public static class SecureStorageExtensions
    {
        /// <summary>
        /// Get securely stored data (json-ed). Does not query backend.
        /// </summary>
        /// <param name="key">Data Store Key</param>
        /// <returns>Data (if there is any)</returns>
        public static async Task<T> GetDataAsync<T>(this string key) where T : class
        {
            // ConfigureAwait(false) lets the continuation run off the UI thread, so callers must
            // marshal back themselves before touching UI.
            var dataString = await Xamarin.Essentials.SecureStorage.GetAsync(key).ConfigureAwait(false);

            // Empty or whitespace values are treated as absent and return null.
            if (!string.IsNullOrWhiteSpace(dataString))
            {
                return JsonConvert.DeserializeObject<T>(dataString);
            }

            return null;
        }

        /// <summary>
        /// Set secure storage data. Store as a serialized json.
        /// </summary>
        /// <param name="key">Data Store Key</param>
        /// <param name="data">Data (or null if you dont care)</param>
        /// <typeparam name="T">Type of properties.persistence object.</typeparam>
        /// <returns>Awaitable task</returns>
        public static async Task SetDataAsync<T>(this string key, T data) where T : class
        {
            // A null value leaves any existing entry unchanged rather than clearing it.
            if (data == null)
                return;

            var dataString = JsonConvert.SerializeObject(data);
            // The value is stored as JSON, so it must round-trip through Newtonsoft with the same
            // type given to GetDataAsync.
            await Xamarin.Essentials.SecureStorage.SetAsync(key, dataString).ConfigureAwait(false);
        }
    }
}
