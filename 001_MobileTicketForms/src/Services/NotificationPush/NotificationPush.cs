/*
 * Carries the title and message text of a single push notification.
 */
namespace MobileTicket.Forms.Services.NotificationPush
{
    public class NotificationPush
    {
        public string Title   { get; set; }
        public string Message { get; set; }
    }
}
