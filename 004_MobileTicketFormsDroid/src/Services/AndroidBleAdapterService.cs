/*
 * Turns the Bluetooth adapter on if the device has one and it is off.
 */
using Android.Bluetooth;

using MobileTicket.Forms.Services;

namespace MobileTicket.Forms.Droid.Services
{
    public class AndroidBleAdapterService : IBleAdapterService
    {
        public void Enable()
        {
            // DefaultAdapter is null on devices without Bluetooth, and nothing happens then.
            var bleAdapter = BluetoothAdapter.DefaultAdapter;
            if (bleAdapter != null && !bleAdapter.IsEnabled)
            {
                bleAdapter.Enable();
            }
        }
    }
}
