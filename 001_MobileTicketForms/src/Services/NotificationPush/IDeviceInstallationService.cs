using MobileTicket.Forms.Content.Models.NotificationPush;

namespace MobileTicket.Forms.Services.NotificationPush
{
    /// <summary>
    /// Push identity of the device (implemented by the platform head).
    /// </summary>
    public interface IDeviceInstallationService
    {
        /// <summary>
        /// Current push token of the platform.
        /// </summary>
        string Token { get; }

        string GetDeviceId();

        DeviceInstallation GetDeviceInstallation(params string[] tags);
    }
}
