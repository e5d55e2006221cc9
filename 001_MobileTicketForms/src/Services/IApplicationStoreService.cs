namespace MobileTicket.Forms.Services
{
    /// <summary>
    /// Opens the app's page in the platform store (implemented by the platform head).
    /// </summary>
    public interface IApplicationStoreService
    {
        void OpenAppInStore();
    }
}
