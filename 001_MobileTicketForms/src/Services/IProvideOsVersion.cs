/*
 * Returns the operating system version as a string.
 */
namespace MobileTicket.Forms.Services
{
    public interface IProvideOsVersion
    {
        string GetOsVersion();
    }
}
