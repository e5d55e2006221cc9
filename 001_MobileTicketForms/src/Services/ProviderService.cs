/*
 * Resolves every ICacheData registered with the service locator and tells each one to drop its
 * cached data.
 */
using CommonServiceLocator;

namespace MobileTicket.Forms.Services
{
    public class ProviderService : IProviderService
    {
        public void ClearAllLocalCaches()
        {
            var providers = ServiceLocator.Current.GetAllInstances<ICacheData>();
            foreach (var provider in providers)
            {
                provider.ClearCache();
            }
        }
    }
}
