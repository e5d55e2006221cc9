/*
 * Single call that closes the running application.
 */
namespace MobileTicket.Forms.Services
{
    public interface ICloseApplicationService
    {
        void Close();
    }
}
