namespace MobileTicket.Forms.Services
{
    /// <summary>
    /// Asks the platform to switch the Bluetooth adapter on.
    /// </summary>
    public interface IBleAdapterService
    {
        void Enable();
    }
}
