/*
 * Checks the app's Bluetooth permission and reads the adapter state from Plugin.BLE.
 */
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;

namespace MobileTicket.Forms.Services
{
    public interface IBLEPermissionService
    {
        Task<bool> CheckBLEPermissionForApp();

        Task<BluetoothState> GetBluetoothState();
    }
}
