/*
 * Tells whether the device has internet and takes the API connection status.
 */
namespace MobileTicket.Forms.Services
{
    public interface INetworkService
    {
        bool HasInternet();

        void SetApiConnectionStatus(ApiConnectionStatus status);
    }
}
