// Stands in for Plugin.LocalNotification: the phone's notification tray is the Notifications list
// (shown or scheduled), and Tap is the user tapping one.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Plugin.LocalNotification
{
    public class NotificationRequestSchedule
    {
        public DateTime? NotifyTime { get; set; }

        public DateTime? NotifyAutoCancelTime { get; set; }
    }

    public class NotificationRequest
    {
        public int NotificationId { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public int BadgeNumber { get; set; }

        public string ReturningData { get; set; }

        public NotificationRequestSchedule Schedule { get; set; }

        public AndroidOption.AndroidOptions Android { get; set; }
    }

    public class NotificationEventArgs : EventArgs
    {
        public NotificationRequest Request { get; set; }
    }

    public delegate void NotificationTappedEventHandler(NotificationEventArgs e);

    public class LocalNotificationCenter
    {
        public List<NotificationRequest> Notifications { get; } = new List<NotificationRequest>();

        public event NotificationTappedEventHandler NotificationTapped;

        /// <summary>
        /// Puts the notification in the tray (a scheduled one with its Schedule); a request with
        /// the same id replaces the earlier one.
        /// </summary>
        public bool Show(NotificationRequest request)
        {
            lock (Notifications)
            {
                Notifications.RemoveAll(n => n.NotificationId == request.NotificationId);
                Notifications.Add(request);
            }
            return true;
        }

        public bool Cancel(int notificationId)
        {
            lock (Notifications)
            {
                return Notifications.RemoveAll(n => n.NotificationId == notificationId) > 0;
            }
        }

        /// <summary>
        /// The user taps the notification: it leaves the tray and the app is told.
        /// </summary>
        public void Tap(int notificationId)
        {
            NotificationRequest request;
            lock (Notifications)
            {
                request = Notifications.First(n => n.NotificationId == notificationId);
                Notifications.Remove(request);
            }
            NotificationTapped?.Invoke(new NotificationEventArgs { Request = request });
        }
    }

    public static class NotificationCenter
    {
        public static LocalNotificationCenter Current { get; } = new LocalNotificationCenter();
    }
}

namespace Plugin.LocalNotification.AndroidOption
{
    /// <summary>What the Android head asks of its notifications; kept with the request, the tray here has no channels.</summary>
    public class AndroidOptions
    {
        public TimeSpan? TimeoutAfter { get; set; }

        public bool AutoCancel { get; set; }

        public string ChannelId { get; set; }
    }
}
