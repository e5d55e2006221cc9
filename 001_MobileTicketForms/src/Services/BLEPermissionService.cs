/*
 * Checks the app's Bluetooth permission and reads the adapter state through the Plugin.BLE
 * singleton. A missing permission opens the app's settings page rather than showing a prompt.
 */
using System.Threading.Tasks;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Xamarin.Essentials;

namespace MobileTicket.Forms.Services
{
    public class BLEPermissionService : IBLEPermissionService
    {
        private readonly ISystemActionsService systemActionsService;

        public BLEPermissionService(ISystemActionsService systemActionsService)
        {
            this.systemActionsService = systemActionsService;
        }

        /// <summary>
        /// Returns false right after opening settings, without waiting for the user, so a later
        /// call is needed to see a changed permission.
        /// </summary>
        public async Task<bool> CheckBLEPermissionForApp()
        {
            if(await systemActionsService.CheckBluetoothPermissionAsync() != PermissionStatus.Granted)
            {
                systemActionsService.OpenAppSettings();
                return false;
            }

            return true;
        }

        /// <summary>
        /// When the adapter state is still Unknown, the task stays pending until the first
        /// StateChanged event. It then completes with that event's new state, whatever it is.
        /// </summary>
        public Task<BluetoothState> GetBluetoothState()
        {
            var state = CrossBluetoothLE.Current;

            var tcs = new TaskCompletionSource<BluetoothState>();

            if (state.State != BluetoothState.Unknown)
            {
                tcs.SetResult(state.State);
            }
            else
            {
                void Handler(object o, Plugin.BLE.Abstractions.EventArgs.BluetoothStateChangedArgs e)
                {
                    // Unsubscribing before SetResult stops a second event from calling SetResult
                    // on a completed TaskCompletionSource, which would throw.
                    Plugin.BLE.CrossBluetoothLE.Current.StateChanged -= Handler;
                    tcs.SetResult(e.NewState);
                }
                Plugin.BLE.CrossBluetoothLE.Current.StateChanged += Handler;
            }

            return tcs.Task;
        }
    }
}
