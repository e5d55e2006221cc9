using System.Collections.Generic;

namespace MobileTicket.Forms.Content.Models.NotificationPush
{
    /// <summary>
    /// Push installation of this device, sent as JSON to api/notifications/installations.
    /// </summary>
    public class DeviceInstallation
    {
        public string InstallationId { get; set; }

        public string Platform { get; set; }

        public string PushChannel { get; set; }

        public IList<string> Tags { get; set; } = new List<string>();
    }
}
