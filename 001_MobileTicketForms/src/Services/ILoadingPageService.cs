namespace MobileTicket.Forms.Services
{
    /// <summary>
    /// Busy indicator shown over the current page.
    /// </summary>
    public interface ILoadingPageService
    {
        void ShowLoadingPage();

        void HideLoadingPage();
    }
}
