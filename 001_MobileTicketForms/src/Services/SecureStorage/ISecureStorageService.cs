using System.Threading.Tasks;

namespace MobileTicket.Forms.Services.SecureStorage
{
    /// <summary>
    /// One value of type T kept as JSON in secure storage under a fixed key.
    /// </summary>
    public interface ISecureStorageService<T>
        where T : class
    {
        Task SetDataAsync(T data);

        /// <summary>
        /// The stored value, or null when nothing is stored.
        /// </summary>
        Task<T> GetDataAsync();
    }
}
