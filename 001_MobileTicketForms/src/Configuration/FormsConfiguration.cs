using MobileTicket.Forms.Services;
using Xamarin.Forms;

namespace MobileTicket.Forms.Configuration
{
    /// <summary>
    /// Device description taken from Forms and the platform's OS version provider.
    /// </summary>
    public class FormsConfiguration : IProvideDeviceInformation
    {
        private readonly IProvideOsVersion _osVersionProvider;

        public FormsConfiguration(IProvideOsVersion osVersionProvider)
        {
            _osVersionProvider = osVersionProvider;
        }

        public string Platform => Device.RuntimePlatform;

        public string OsVersion => _osVersionProvider.GetOsVersion();
    }
}
