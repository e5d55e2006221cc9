/*
 * Clears the local caches that providers hold, in one call.
 */
namespace MobileTicket.Forms.Services
{
    public interface IProviderService
    {
        void ClearAllLocalCaches();
    }
}
