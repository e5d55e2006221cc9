/*
 * Shows an error message in a modal; the sender is optional.
 */
namespace MobileTicket.Forms.Services
{
    public interface IErrorModalService
    {
        void DisplayError(string message, object sender = null);
    }
}
