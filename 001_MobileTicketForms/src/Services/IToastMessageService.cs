namespace MobileTicket.Forms.Services
{
    /// <summary>
    /// Short non-blocking messages.
    /// </summary>
    public interface IToastMessageService
    {
        void ShortAlert(string message);

        void LongAlert(string message);
    }
}
