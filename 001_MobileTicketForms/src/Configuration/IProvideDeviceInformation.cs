/*
 * Platform name and OS version of the device running the app.
 */
namespace MobileTicket.Forms.Configuration
{
    public interface IProvideDeviceInformation
    {
        string Platform { get; }

        string OsVersion { get; }
    }
}
