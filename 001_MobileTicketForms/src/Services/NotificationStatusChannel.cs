namespace MobileTicket.Forms.Services
{
    /// <summary>
    /// Notification channels; the member name is the channel id.
    /// </summary>
    public enum NotificationStatusChannel
    {
        ExpirationChannel,
        ExpirationOffChannel,
        WillExpire,
        Expired
    }
}
