/*
 * Reports the device's Android SDK level as the string form of its enum value.
 */
using Android.OS;

using MobileTicket.Forms.Services;

namespace MobileTicket.Forms.Droid.Services
{
    public class AndroidOsVersionProvider : IProvideOsVersion
    {
        public string GetOsVersion() =>
            Build.VERSION.SdkInt.ToString();
    }
}
