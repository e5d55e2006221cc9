using System.Threading.Tasks;

namespace MobileTicket.Forms.Services.NotificationPush
{
    public interface INotificationRegistrationService
    {
        /// <summary>
        /// Deletes the device's installation on the server and the stored registration.
        /// </summary>
        Task DeregisterDeviceAsync();

        /// <summary>
        /// Sends the device's installation with the given tags and stores its push channel.
        /// </summary>
        Task RegisterDeviceAsync(params string[] tags);

        /// <summary>
        /// Registers again when the platform's push token differs from the stored one.
        /// </summary>
        Task RefreshRegistrationAsync();
    }
}
