/*
 * Shows and cancels local notifications through the LocalNotification plugin, and hands out
 * notification ids kept in secure storage. GenerateId saves each id it returns, so every id it
 * gives a caller for SendNotification is one it has not handed out before.
 */
using System;
using System.Threading.Tasks;

using MobileTicket.Forms.ExtensionMethods;
using MobileTicket.Forms.Services;

using Plugin.LocalNotification;

using Xamarin.Essentials;

using static MobileTicket.Forms.SecureStorageKeys;

namespace MobileTicket.Forms.Droid.Services
{
    public class AndroidNotificationService : INotificationService
    {
        /// <summary>
        /// The notification fires at now plus notification.Schedule and is auto-cancelled 60
        /// minutes after that time. The channel id is the enum value's name.
        /// </summary>
        public void SendNotification(Notification notification, NotificationStatusChannel channel)
        {
            // Create notification
            var notif = new NotificationRequest
                            {
                                NotificationId = notification.Id,
                                Title = notification.Title,
                                BadgeNumber = 1,
                                Description = notification.Body,
                                ReturningData = notification.ReturningData,
                                Schedule = new NotificationRequestSchedule
                                               {
                                                   NotifyTime = DateTime.Now.Add(notification.Schedule),
                                                   NotifyAutoCancelTime = DateTime.Now.Add(notification.Schedule).AddMinutes(60),
                                               },
                                Android = new global::Plugin.LocalNotification.AndroidOption.AndroidOptions
                                              {
                                                  // Once posted, the notification is removed after 10
                                                  // minutes, and tapping it also clears it.
                                                  TimeoutAfter = TimeSpan.FromMinutes(10),
                                                  AutoCancel = true,
                                                  ChannelId = channel.ToString(),
                                              },
                            };

            NotificationCenter.Current.Show(notif);
        }

        public async Task<int> GenerateId()
        {
            // Reads the stored list of ids already handed out. If nothing is stored or the list is
            // null, a fresh record is started.
            NotificationData notificationData = await SecureStorageExtensions.GetDataAsync<NotificationData>("MTICKET:NOTIFICATION");

            if (notificationData?.UsedIds == null)
            {
                notificationData = new NotificationData();
            }

            // Returns the lowest positive id not yet used and saves it. For example, with 1, 2 and
            // 4 used, it returns 3 and stores 1, 2, 4, 3.
            for (int i = 1; i < int.MaxValue; i++)
            {
                if (!notificationData.UsedIds.Contains(i))
                {
                    notificationData.UsedIds.Add(i);
                    await SecureStorageExtensions.SetDataAsync("MTICKET:NOTIFICATION", new NotificationData
                                                                                      {
                                                                                          UsedIds = notificationData.UsedIds,
                                                                                      });
                    return i;
                }
            }

            // This is reached only if every id from 1 to int.MaxValue - 1 is already taken.
            return 0;
        }

        public void CancelNotification(int notificationId)
        {
            // Cancelling does not remove the id from the stored list, so GenerateId will not hand
            // it out again.
            NotificationCenter.Current.Cancel(notificationId);
        }
    }
}
