/*
 * Stores one object of type T as JSON under the secure storage key given to the constructor.
 * SetDataAsync serializes and writes the object; GetDataAsync reads it back and deserializes it. A
 * per-instance semaphore lets only one read or write of this instance run at a time. Two instances
 * with the same key do not share that semaphore.
 */
using Newtonsoft.Json;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace MobileTicket.Forms.Services.SecureStorage
{
    /// <summary>
    /// Implementation of <see cref="ISecureStorageService{T}"/>.
    /// </summary>
    public class SecureStorageServiceBase<T> : ISecureStorageService<T>
        where T : class
    {
        private readonly string _secureStorageKey;
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(initialCount: 1, maxCount: 1);

        public SecureStorageServiceBase(string secureStorageKey)
        {
            _secureStorageKey = secureStorageKey;
        }

        public async Task SetDataAsync(T data)
        {
            await _semaphore.WaitAsync()
                            .ConfigureAwait(false);
            try
            {
                // A null argument writes nothing and keeps the stored value, so this method cannot
                // clear the key.
                if (data != null)
                {
                    var tmp = JsonConvert.SerializeObject(data);
                    await Xamarin.Essentials.SecureStorage.SetAsync(_secureStorageKey, tmp)
                                       .ConfigureAwait(false);
                }
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <inheritdoc />
        public async Task<T> GetDataAsync()
        {
            await _semaphore.WaitAsync()
                            .ConfigureAwait(false);
            try
            {
                var tmp = await Xamarin.Essentials.SecureStorage.GetAsync(_secureStorageKey)
                                             .ConfigureAwait(false);

                // A missing, empty or whitespace value returns null instead of being deserialized.
                if (!string.IsNullOrWhiteSpace(tmp))
                {
                    return JsonConvert.DeserializeObject<T>(tmp);
                }
                return null;
            }
            finally
            {
                _semaphore.Release();
            }
        }
    }
}
