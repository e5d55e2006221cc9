using System;

namespace MobileTicket.Forms.Configuration
{
    public interface IProvideNotificationInformation
    {
        /// <summary>
        /// Lead time of the "will expire" notification before a ticket expires.
        /// </summary>
        TimeSpan BeforeExpirationNotification { get; }
    }
}
