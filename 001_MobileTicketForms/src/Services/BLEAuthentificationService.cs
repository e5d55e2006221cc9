/*
 * Opens access doors over Bluetooth LE. It first checks permissions, location services and the
 * adapter state, then scans repeatedly for devices that advertise the door service UUID and match
 * the requested device type. A discovered device that is close enough, or needs no proximity, ends
 * the scan loop and triggers an opening attempt. That attempt goes first through the
 * access-control network service and, when that gives no answer, directly over BLE with a
 * certificate, challenge and signature exchange. BLE messages are command bytes plus encoded
 * parameters, written to one characteristic and answered through notifications or a read on
 * another. Progress and results reach the UI only through the three events, raised on thread-pool
 * tasks.
 */
using Autofac;
using CommonServiceLocator;
using MobileTicket.Forms.ExtensionMethods;
using MobileTicket.Forms.Infrastructure.Exceptions;
using MobileTicket.Forms.Infrastructure.Http;
using MobileTicket.Forms.Services;
using MobileTicket.Forms.Services.AccessControl;
using Newtonsoft.Json;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace MobileTicket.Forms.Services
{
    public class BLEAuthentificationService : IBLEAuthentificationService
    {
        public event EventHandler<BLEDeviceProximityRequirementChanged> BLEDeviceProximityRequirementChanged;
        public event EventHandler<BLEDoorStatusChanged> BLEDoorStatusChanged;
        public event EventHandler<EventArgs> BLEDoorOpening;

        /// <summary>
        /// Scan window per pass, 1.5 s. The adapter's ScanTimeout is set from it, and when it
        /// elapses the pass completes with false so the loop scans again.
        /// </summary>
        TimeSpan timeout = TimeSpan.FromMilliseconds(1500);
        /// <summary>
        /// Created lazily on the first scan, so the discovery and timeout handlers are attached
        /// once and kept for the service's lifetime.
        /// </summary>
        IAdapter _bleAdapter = null;
        ISystemActionsService _systemActionsService;
        IDigitalSignatureProvider _digitalSignatureProvider;
        IProvideHttpClient _provideHttpClient;
        IAccessControlService _accessControlService;
        IBleAdapterService _bleAdapterService;
        /// <summary>
        /// Result of the current scan pass: true when a usable door was found, false on scan
        /// timeout or StopScanning. It is replaced at the start of each pass and shared by the scan
        /// loop, both adapter handlers and StopScanning.
        /// </summary>
        TaskCompletionSource<bool> tcsOpenDoor;
        /// <summary>
        /// Replaced on every ScanWithProximity call; cancelling it through StopScanning makes the
        /// loop exit after the current pass.
        /// </summary>
        private CancellationTokenSource cancellationTokenScan;
        TaskCompletionSource<bool> tcsGsp;
        /// <summary>
        /// Advertised service UUID used both to filter scan results and to find the GATT service
        /// after connecting; the two channel UUIDs are characteristics of that service.
        /// </summary>
        static Guid BLE_SERVICE_UUID = new Guid("5a44c004-4112-4274-880e-cd9b3daedf8e");
        static Guid BLE_CHANNEL_IN_UUID = new Guid("71f1ae4d-e1d1-438c-b05d-2c2c16abeaa7");
        static Guid BLE_CHANNEL_OUT_UUID = new Guid("43c29edf-2f0a-4c43-aa22-489d169ec752");

        /// <summary>
        /// The GPS service parameter is not stored; EnableGpsOnSettings resolves it through the
        /// service locator instead.
        /// </summary>
        public BLEAuthentificationService(ISystemActionsService systemActionsService, IDigitalSignatureProvider digitalSignatureProvider, IGpsService gpsService, IProvideHttpClient provideHttpClient, IAccessControlService accessControlService, IBleAdapterService bleAdapterService)
        {
            this._systemActionsService = systemActionsService;
            this._digitalSignatureProvider = digitalSignatureProvider;
            this._provideHttpClient = provideHttpClient;
            this._accessControlService = accessControlService;
            this._bleAdapterService = bleAdapterService;
        }

        /// <summary>
        /// Check app permission to use BLE, gps on and ble adapter available
        /// </summary>
        /// <returns>Is the environnement ready</returns>
        public async Task<bool> ScanForDoorsAsync(BleAccessDeviceType deviceTypeFilter)
        {
            try
            {
                var ble = CrossBluetoothLE.Current;

                // Without the needed permissions (and on Android, location services) nothing is
                // scanned; the permission helper may already have sent the user to settings.
                if (!await CheckBLEPermissionForApp())
                {
                    return false;
                }
                
                if (ble.IsAvailable)
                {
                    // The state may still be Unknown right after start-up; GetBluetoothState then
                    // waits for the first reported state.
                    var state = await GetBluetoothState(CrossBluetoothLE.Current);

                    if (state == BluetoothState.On)
                    {
                        // Awaits the whole scan loop, so true comes back only once a door was
                        // found or StopScanning cancelled it.
                        await ScanWithProximity(deviceTypeFilter);

                        return true;
                    }
                    else if (state == BluetoothState.Off)
                    {
                        // Bluetooth is off: ask the platform to enable it and wait up to 30 s for
                        // the state to become On.
                        TaskCompletionSource<bool> BleSettingsTcs = new TaskCompletionSource<bool>();

                        EventHandler<BluetoothStateChangedArgs> handler = null;
                        // TurningOn is transitional and ignored. The first other state removes the
                        // handler, and only On completes the wait, so any other final state leaves
                        // the 30 s delay to decide.
                        handler = (o, e) =>
                        {
                            //Remove Event hanlder
                            if (e.NewState == BluetoothState.TurningOn)
                            {
                                return;
                            }


                            CrossBluetoothLE.Current.StateChanged -= handler;

                            if (e.NewState == BluetoothState.On)
                            {
                                BleSettingsTcs.SetResult(true);
                            }


                            return;
                        };

                        CrossBluetoothLE.Current.StateChanged += handler;

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            //Request BLE start
                            _bleAdapterService.Enable();
                        });

                        // Whichever finishes first wins, the enable completion or the 30000 ms
                        // delay. The handler is removed in both branches so a later state change
                        // cannot touch this call.
                        if (await Task.WhenAny(new Task[] { BleSettingsTcs.Task, Task.Delay(30000) }) == BleSettingsTcs.Task)
                        {
                            CrossBluetoothLE.Current.StateChanged -= handler;

                            if (await BleSettingsTcs.Task)
                            {
                                await ScanWithProximity(deviceTypeFilter);

                                return true;
                            }
                        }
                        else
                        {
                            //timeout
                            //remove event handler
                            CrossBluetoothLE.Current.StateChanged -= handler;
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported to App Center and the method falls through to false.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            return false;
        }

        /// <summary>
        /// Stop ble scanning and future action on failed request
        /// </summary>
        /// <returns></returns>
        public async Task StopScanning()
        {
            if (_bleAdapter != null && _bleAdapter.IsScanning)
            {
                await _bleAdapter.StopScanningForDevicesAsync();
            }
            
            // Stopping the adapter, cancelling the loop token and completing the pending pass
            // together let ScanWithProximity's loop see cancellation and exit instead of starting
            // another pass.
            cancellationTokenScan?.Cancel();

            // A stopped scan raises no timeout event, so the pending pass is completed here.
            tcsOpenDoor?.TrySetResult(false);
        }

        private async Task ScanWithProximity(BleAccessDeviceType deviceTypeFilter)
        {
            // Each call gets a fresh token, so a StopScanning made before this call does not
            // affect the new scan.
            cancellationTokenScan = new CancellationTokenSource();

            if (_bleAdapter == null)
            {
                _bleAdapter = CrossBluetoothLE.Current.Adapter;

                // Handlers are attached only on first use because the adapter instance is kept;
                // adding them again on later calls would run each handler more than once per
                // event.
                _bleAdapter.DeviceDiscovered += (e, s) => DevicesDiscoveredWithProximity(e, s);
                _bleAdapter.ScanTimeout = (int)timeout.TotalMilliseconds;
                _bleAdapter.ScanMode = ScanMode.LowLatency;

                //Problem with ble system restart
                _bleAdapter.ScanTimeoutElapsed += (e, s) => { tcsOpenDoor.TrySetResult(false); };
            }

            // If a scan is already running, this call returns at once and leaves the existing loop
            // in charge.
            if (!_bleAdapter.IsScanning)
            {
                // Each pass scans with the device filter. A timeout or StopScanning completes the
                // pass with false, a suitable device with true, and the loop repeats on false
                // until the token is cancelled.
                do
                {
                    tcsOpenDoor = new TaskCompletionSource<bool>();
                    await _bleAdapter.StartScanningForDevicesAsync(null,
                           d => DeviceFilterParkAndRide(d, deviceTypeFilter)
                        , false, cancellationTokenScan.Token);

                    await tcsOpenDoor.Task;
                } while (!cancellationTokenScan.IsCancellationRequested && !await tcsOpenDoor.Task);
            }
        }

        /// <summary>
        /// Accepts a device only if it advertises a complete 128-bit UUID list whose bytes convert
        /// to the door service UUID and its device type equals the requested filter. Records
        /// shorter than 16 bytes are rejected before conversion.
        /// </summary>
        private bool DeviceFilterParkAndRide(IDevice device, BleAccessDeviceType deviceTypeFilter)
        {
            var serviceRecord = device.AdvertisementRecords.FirstOrDefault(r => r.Type == AdvertisementRecordType.UuidsComplete128Bit);

            if (serviceRecord?.Data == null || serviceRecord.Data.Length < 16)
                return false;

            return device.GetDeviceType() == deviceTypeFilter && BLE_SERVICE_UUID == serviceRecord.Data.FromLinearByteArray();
        }

        /// <summary>
        /// Runs for each device that passed the filter. The fixed calibration means an RSSI equal
        /// to power gives an estimated distance of 1, with path-loss factor 2.
        /// </summary>
        private async Task DevicesDiscoveredWithProximity(object sender, DeviceEventArgs e)
        {
            try
            {
                RssiCalibration calibration;

                calibration.power = -80;
                calibration.factor = 2;

                var device = new BLEDeviceConnectedEventArgs()
                {
                    Id = e.Device.Id,
                    Type = e.Device.GetDeviceType(),
                    ProximityRequired = e.Device.GetDeviceProximityRequired(),
                    Distance = EstimateDistance(e.Device.Rssi, ref calibration),
                    Device = e.Device
                };


                // With power -80 and factor 2, RSSI -80 gives 10^0 = 1 and RSSI -60 gives
                // 10^(-20/20) = 0.1. A device needing proximity therefore passes only with RSSI
                // above -60; a weaker one just asks the user to come closer while scanning
                // continues.
                if (!device.ProximityRequired || device.Distance < 0.1)
                {
                    if (_bleAdapter.IsScanning)
                    {
                        await _bleAdapter.StopScanningForDevicesAsync();
                    }

                    // Completing the pass with true ends the scan loop before the opening attempt
                    // starts.
                    tcsOpenDoor.SetResult(true);
                    Task.Run(() => this.BLEDeviceProximityRequirementChanged?.Invoke(this, new BLEDeviceProximityRequirementChanged() { NeedToBeCloser = false }));
                    // The network path is tried first; a null result means it gave no answer, and
                    // only then is the door opened directly over BLE.
                    var result = await this._accessControlService.TryOpenDoorFromNetwork(e.Device.GetDeviceAccessId(), (uint)device.Type);
                    if (result.HasValue)
                    {
                        if (result.Value)
                        {
                            // Events are raised on thread-pool tasks and not awaited, so
                            // subscribers do not run on the adapter callback.
                            Task.Run(() => this.BLEDoorStatusChanged.Invoke(this, new BLEDoorStatusChanged() { Status = Services.BLEDoorStatusChanged.BleDoorStatus.Opened }));
                        }
                        else
                        {
                            Task.Run(() => this.BLEDoorStatusChanged.Invoke(this, new BLEDoorStatusChanged() { Status = Services.BLEDoorStatusChanged.BleDoorStatus.Closed, ErrorMessage = "Pas de validation" }));
                        }
                    }
                    else
                    {
                        await BLERequestOpenDoorAsync(e.Device);
                    }
                }
                else
                {
                    Task.Run(() => this.BLEDeviceProximityRequirementChanged?.Invoke(this, new BLEDeviceProximityRequirementChanged() { NeedToBeCloser = true }));
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);

                return;
            }
        }

        /// <summary>
        /// On Android, scanning is gated on the when-in-use location permission and then on GPS
        /// being on. Elsewhere only the Bluetooth permission is checked, and a refusal opens the
        /// Bluetooth settings and returns false.
        /// </summary>
        private async Task<bool> CheckBLEPermissionForApp()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                var _status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.LocationWhenInUse>();

                if (_status != Xamarin.Essentials.PermissionStatus.Granted)
                {

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        //Permissions request granted must be done on main thread
                        _status = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.LocationWhenInUse>().ConfigureAwait(true);
                    });

                    if (_status == Xamarin.Essentials.PermissionStatus.Granted)
                    {
                        return Device.RuntimePlatform == Device.Android ? await EnableGpsOnSettings() : true;
                    }
                }
                else
                {
                    return Device.RuntimePlatform == Device.Android ? await EnableGpsOnSettings() : true;
                }

                return false;
            }
            else
            {
                if (await _systemActionsService.CheckBluetoothPermissionAsync() == Xamarin.Essentials.PermissionStatus.Granted)
                {
                    return true;
                }
                else
                {
                    this._systemActionsService.OpenBluetoothDeviceSettings();
                    return false;
                }
            }
        }

        /// <summary>
        /// If GPS is off, opens the location settings and polls once a second. As soon as GPS is on
        /// it returns true; after 30 failed checks, about 30 s, it gives up and returns false.
        /// </summary>
        private async Task<bool> EnableGpsOnSettings()
        {
            IGpsService gpsService = (IGpsService)ServiceLocator.Current.GetInstance(typeof(IGpsService));

            if (!gpsService.IsGpsLanched())
            {
                tcsGsp = new TaskCompletionSource<bool>();

                this._systemActionsService.OpenGpsDeviceSettings();

                int maxRetry = 30;

                do
                {
                    if (gpsService.IsGpsLanched())
                    {
                        tcsGsp.TrySetResult(true);
                    }
                    else
                    {
                        maxRetry--;
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }

                    if (maxRetry <= 0)
                    {
                        tcsGsp.TrySetResult(false);
                    }
                } while (!tcsGsp.Task.IsCompleted);


                return await tcsGsp.Task;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Returns the current state immediately unless it is Unknown. Otherwise a one-shot handler
        /// completes the task with the first reported state; there is no timeout, so the task stays
        /// pending until the adapter reports a change.
        /// </summary>
        private Task<BluetoothState> GetBluetoothState(IBluetoothLE ble)
        {
            var tcs = new TaskCompletionSource<BluetoothState>();

            if (ble.State != BluetoothState.Unknown)
            {
                tcs.SetResult(ble.State);
            }
            else
            {
                EventHandler<BluetoothStateChangedArgs> handler = null;
                handler = (o, e) =>
                {
                    //Remove Event hanlder
                    CrossBluetoothLE.Current.StateChanged -= handler;
                    tcs.SetResult(e.NewState);
                };
                CrossBluetoothLE.Current.StateChanged += handler;
            }

            return tcs.Task;
        }

        /// <summary>
        /// Log-distance path-loss estimate, 10^((power - rssi) / (10 * factor)). The int difference
        /// is divided by a double, so the exponent keeps its fraction: rssi -70 with power -80 and
        /// factor 2 gives 10^(-0.5) ≈ 0.316.
        /// </summary>
        private static double EstimateDistance(int rssi, ref RssiCalibration calibration)
        {
            return Math.Pow(10, (calibration.power - rssi) / (10.0 * calibration.factor));
        }

        /// <summary>
        /// Power is the RSSI that yields an estimated distance of 1; factor is the path-loss
        /// exponent.
        /// </summary>
        private struct RssiCalibration
        {
            public int power;
            public int factor;
        }

        /// <summary>
        /// Direct BLE opening: stop scanning, announce BLEDoorOpening, connect, locate the service
        /// and both characteristics, then run a two-step exchange. Every outcome is reported
        /// through BLEDoorStatusChanged, and only success returns true.
        /// </summary>
        private async Task<bool> BLERequestOpenDoorAsync(IDevice device, CancellationToken cancellationToken = default)
        {
            try
            {
                try
                {
                    if (_bleAdapter.IsScanning)
                    {
                        await _bleAdapter.StopScanningForDevicesAsync();
                    }

                    Task.Run(() => this.BLEDoorOpening.Invoke(this, new EventArgs()));
                    await _bleAdapter.ConnectToDeviceAsync(device, new ConnectParameters(false, false), cancellationToken);

                    var service = await device.GetServiceAsync(BLE_SERVICE_UUID, cancellationToken);

                    if (service == null)
                    {
                        throw new Exception("Service not found");
                    }

                    var channel_in = await service.GetCharacteristicAsync(BLE_CHANNEL_IN_UUID);

                    if (channel_in == null)
                    {
                        throw new Exception("Channel in not found");
                    }

                    var channel_out = await service.GetCharacteristicAsync(BLE_CHANNEL_OUT_UUID);

                    if (channel_out == null)
                    {
                        throw new Exception("Channel out not found");
                    }

                    var certificate = await _digitalSignatureProvider.GetCertificate();

                    // Step 1 sends command 00 01 with the certificate in multi-part frames. The
                    // first two reply bytes are read as a ushort challenge; a reply shorter than
                    // two bytes throws and ends in the generic catch.
                    var challenge = BitConverter.ToUInt16(await SendBLEMultiPartCommad(1000, channel_out, channel_in, 0x00, 0x01, new BigByteArray(certificate)), 0);

                    // The challenge is signed in its two-byte BitConverter form.
                    var signature = await this._digitalSignatureProvider.GenerateSignature(BitConverter.GetBytes(challenge));

                    // Step 2 sends command 00 02 with the signature in one frame, allowing up to
                    // 10 s for the reply.
                    var openResult = await SendBLECommandAsync(10000, channel_out, channel_in, 0x00, 0x02, signature.Length, signature);



                    // The first reply byte is the door's status; any non-zero value becomes a
                    // refusal whose message shows it as two hex digits.
                    if (openResult[0] != 0)
                    {
                        throw new BLEAccessRefusedException(string.Format(Localisation.Translations.BLEACCESSVIEW_UNABLEACCESS, openResult[0].ToString("X2")));
                    };

                    Task.Run(() => this.BLEDoorStatusChanged.Invoke(this, new BLEDoorStatusChanged() { Status = Services.BLEDoorStatusChanged.BleDoorStatus.Opened }));

                    return true;
                }
                finally
                {
                    // Runs on success and on every exception, before the outer catch blocks report
                    // the outcome.
                    await _bleAdapter.DisconnectDeviceAsync(device);
                }
            }
            catch (DeviceConnectionException)
            {
                Task.Run(() => this.BLEDoorStatusChanged.Invoke(this, new BLEDoorStatusChanged() { Status = Services.BLEDoorStatusChanged.BleDoorStatus.Closed, ErrorMessage = Localisation.Translations.BLEACCESSVIEW_PROBLEMACCESSDOOR }));
            }
            catch (BLEAccessRefusedException ex)
            {
                Task.Run(() => this.BLEDoorStatusChanged.Invoke(this, new BLEDoorStatusChanged() { Status = Services.BLEDoorStatusChanged.BleDoorStatus.Closed, ErrorMessage = ex.Message }));
            }
            catch (BLECertificateValidityException ex)
            {
                Task.Run(() => this.BLEDoorStatusChanged.Invoke(this, new BLEDoorStatusChanged() { Status = Services.BLEDoorStatusChanged.BleDoorStatus.Closed, ErrorMessage = ex.Message }));
                // After a certificate validity error the stored certificate is expired and the
                // HTTP client is requested again. Failures here are only tracked, so the closed
                // status is still reported.
                try
                {
                    await _digitalSignatureProvider.ExpireCertificate();
                    //Get new Certificate for next open
                    await _provideHttpClient.GetClientAsync(cancellationToken);
                }
                catch (Exception ex2)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex2);
                }

            }
            catch (Exception ex)
            {
                Task.Run(() => this.BLEDoorStatusChanged.Invoke(this, new BLEDoorStatusChanged() { Status = Services.BLEDoorStatusChanged.BleDoorStatus.Closed, ErrorMessage = Localisation.Translations.BLEACCESSVIEW_ERRORWHILEACCESSREQUEST }));
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }

            return false;
        }

        /// <summary>
        /// Splits a command that may exceed one BLE write into frames of at most 230 bytes (150 on
        /// iOS). Each frame is 0x02, the total command length as two bytes in BitConverter order,
        /// the chunk length, then the chunk.
        /// </summary>
        private async Task<byte[]> SendBLEMultiPartCommad(int responseTimeout, ICharacteristic channel_out, ICharacteristic channel_in, byte cmd1, byte cmd2, params object[] values)
        {
            int maxDataSize = 230;
            if (Device.RuntimePlatform == Device.iOS)
            {
                maxDataSize = 150;
            }

            var completeCommand = GetBLECommand(cmd1, cmd2, values);

            uint offsetToRead = 0;

            while (offsetToRead < completeCommand.Length)
            {
                int packetSize;
                int timeout;
                // Example with a 500-byte command and a 230-byte limit: chunks of 226, 226 and 48
                // bytes go out as frames of 230, 230 and 52 bytes. Intermediate frames wait 1 s
                // for an acknowledgement; the last one waits responseTimeout.
                if ((completeCommand.Length - offsetToRead) + 4 > maxDataSize)
                {
                    packetSize = maxDataSize;
                    timeout = 1000;//Append
                }
                else
                {
                    packetSize = (int)(4 + (completeCommand.Length - offsetToRead));
                    timeout = responseTimeout;//Last to execute command
                }

                var packetData = new byte[packetSize];
                packetData[0] = 0x02;
                packetData[1] = BitConverter.GetBytes((ushort)completeCommand.Length)[0];
                packetData[2] = BitConverter.GetBytes((ushort)completeCommand.Length)[1];
                // The chunk length fits in one byte because maxDataSize minus the 4-byte header is
                // at most 226.
                packetData[3] = (byte)(packetSize - 4);
                Array.Copy(completeCommand, offsetToRead, packetData, 4, packetData[3]);

                offsetToRead = offsetToRead + packetData[3];

                var result = await SendBLEAsync(timeout, channel_out, channel_in, packetData);

                // Every frame needs a reply starting 0x01 followed by status 0. Intermediate
                // acknowledgements are discarded, and only the reply to the last frame returns its
                // data after those two bytes.
                if (result != null && result.Length >= 2 && result[0] == 0x01)
                {
                    if (result[1] != 0)
                    {
                        throw new Exception($"Error response from server {result[1]:X2}");
                    }
                    else if (offsetToRead >= completeCommand.Length)
                    {
                        var startdata = new byte[result.Length - 2];
                        Array.Copy(result, 2, startdata, 0, startdata.Length);
                        return startdata;
                    }
                }
                else
                {
                    throw new Exception("Invalid response from server");
                }
            }
            throw new Exception("Multi part message not all send");

        }

        /// <summary>
        /// Single-frame variant: the command is prefixed with 0x00 instead of the multi-part
        /// header. The reply must start 0x01 with status 0, and the bytes after those two are
        /// returned.
        /// </summary>
        private async Task<byte[]> SendBLECommandAsync(int responseTimeOut, ICharacteristic channel_out, ICharacteristic channel_in, byte cmd1, byte cmd2, params object[] values)
        {
            var command = GetBLECommand(cmd1, cmd2, values);

            var data = new byte[command.Length + 1];
            data[0] = 0x00;
            Array.Copy(command, 0, data, 1, command.Length);

            var result = await SendBLEAsync(responseTimeOut, channel_out, channel_in, data);

            if (result != null && result.Length >= 2 && result[0] == 0x01)
            {
                if (result[1] != 0)
                {
                    throw new Exception($"Error response from server {result[1]:X2}");
                }

                var res = new byte[result.Length - 2];
                Array.Copy(result, 2, res, 0, res.Length);
                return res;
            }

            throw new Exception("Invalid response from server");
        }

        /// <summary>
        /// Builds cmd1, cmd2, then each value in order: a byte as is, a ushort as 2 bytes and a
        /// uint as 4 bytes in BitConverter order, a byte[] with a one-byte length prefix, a
        /// BigByteArray with a two-byte length prefix. A value of any other type, including int,
        /// adds no bytes.
        /// </summary>
        private byte[] GetBLECommand(byte cmd1, byte cmd2, params object[] values)
        {
            var parameters = new List<byte>();

            parameters.Add(cmd1);
            parameters.Add(cmd2);

            foreach (var v in values)
            {
                if (v is byte)
                {
                    parameters.Add((byte)v);
                }

                if (v is ushort)
                {
                    var tmp = BitConverter.GetBytes((ushort)v);
                    parameters.Add(tmp[0]);
                    parameters.Add(tmp[1]);
                }

                if (v is uint)
                {
                    var tmp = BitConverter.GetBytes((uint)v);
                    parameters.Add(tmp[0]);
                    parameters.Add(tmp[1]);
                    parameters.Add(tmp[2]);
                    parameters.Add(tmp[3]);
                }

                if (v is byte[] b)
                {
                    // The one-byte prefix keeps only the low 8 bits of the length, so 300 becomes
                    // 44.
                    parameters.Add((byte)b.Length);
                    parameters.AddRange(b);
                }

                if (v is BigByteArray c)
                {
                    var tmp = BitConverter.GetBytes((ushort)c.Data.Length);
                    parameters.Add(tmp[0]);
                    parameters.Add(tmp[1]);
                    parameters.AddRange(c.Data);
                }
            }

            return parameters.ToArray();
        }

        /// <summary>
        /// Writes one frame and waits for the reply. It subscribes to notifications on the
        /// in-characteristic, starts updates, writes to the out-characteristic on the main thread
        /// and waits for the write to finish. It then waits up to responseTimeOut ms for a
        /// notification, and without one reads the in-characteristic directly; updates stop and the
        /// handler is removed before returning.
        /// </summary>
        private async Task<byte[]> SendBLEAsync(int responseTimeOut, ICharacteristic channel_out, ICharacteristic channel_in, byte[] data)
        {
            // Both semaphores start at 0 with a maximum of 1, each used as a one-time signal.
            SemaphoreSlim signalDataReceived = new SemaphoreSlim(0, 1);
            byte[] dataIn = null;
            EventHandler<CharacteristicUpdatedEventArgs> valueUpdatedDelegate = (object source, CharacteristicUpdatedEventArgs args) =>
            {
                dataIn = args.Characteristic.Value;
                signalDataReceived.Release();
            };

            SemaphoreSlim signalDataSend = new SemaphoreSlim(0, 1);

            channel_in.ValueUpdated += valueUpdatedDelegate;
            try
            {
                await channel_in.StartUpdatesAsync();
            }
            catch (Exception)
            {
                //Error while starting updates on iOS 
                //but works all the same (other stack overflow feedback)
            }

            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await channel_out.WriteAsync(data);
                }
                catch
                {
                    //Manage connection loss
                }
                finally
                {
                    // Released even when the write throws, so the wait below ends whether or not
                    // the write succeeded.
                    signalDataSend.Release();
                }
            });

            await signalDataSend.WaitAsync();

            if (!await signalDataReceived.WaitAsync(responseTimeOut))
            {
                dataIn = await channel_in.ReadAsync();
            }

            await channel_in.StopUpdatesAsync();
            channel_in.ValueUpdated -= valueUpdatedDelegate;

            return dataIn;
        }

    }
}
