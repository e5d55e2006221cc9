using System.Threading.Tasks;

namespace MobileTicket.Forms.Services
{
    /// <summary>
    /// Local notifications scheduled on the device.
    /// </summary>
    public interface INotificationService
    {
        void SendNotification(Notification notification, NotificationStatusChannel channel);

        Task<int> GenerateId();

        void CancelNotification(int notificationId);
    }
}
