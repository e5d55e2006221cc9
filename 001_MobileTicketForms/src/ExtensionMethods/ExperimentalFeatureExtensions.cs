using System;
using System.Threading.Tasks;

namespace MobileTicket.Forms.ExtensionMethods
{
    public static class ExperimentalFeatureExtensions
    {
        /// <summary>
        /// Check if allow expirimental feature for the user
        /// </summary>
        /// <returns>True if allow, false otherwise</returns>
        public static async Task<bool> IsUserAllowed()
        {
            // The stored customer data may be absent. In that case the user is not allowed.
            var data = await SecureStorageExtensions.GetDataAsync<SecureStorageKeys.CustomerData>("MTICKET:CUSTOMER_DATA");
            return data != null && data.ExpirementalFeaturesAllowed;
        }
    }
}
