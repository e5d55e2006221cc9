using Xamarin.Forms;

namespace MobileTicket.Forms.Services
{
    /// <summary>
    /// Shows a content page as a dialog over the current page.
    /// </summary>
    public interface IDisplayCustomAlertService
    {
        void ShowCustomerAlert(ContentPage contentPage);

        void HideCustomAlert();
    }
}
