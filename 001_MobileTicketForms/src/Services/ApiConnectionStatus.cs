/*
 * Outcome of API connection, as passed to INetworkService.SetApiConnectionStatus.
 */
namespace MobileTicket.Forms.Services
{
    public enum ApiConnectionStatus
    {
        Ok,
        KO,
        Fail
    }
}
