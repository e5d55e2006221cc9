/*
 * Checks the Bluetooth permission through Xamarin.Essentials, hides the keyboard, opens the app,
 * Bluetooth or GPS settings screens, or opens a URL.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace MobileTicket.Forms.Services
{
    /// <summary>
    /// Platform settings screens, permissions and links.
    /// </summary>
    public interface ISystemActionsService
    {
        Task<PermissionStatus> CheckBluetoothPermissionAsync();

        void DismissKeyboard();

        void OpenAppSettings();

        void OpenBluetoothDeviceSettings();

        void OpenGpsDeviceSettings();

        void OpenUrl(string url);
    }
}
