// Stands in for Plugin.BLE's CrossBluetoothLE and its platform adapter: the phone's Bluetooth
// reaches the simulated devices that the phone stand-in or a test puts in range
// (SimulatedAdapter.Devices); a simulated device answers writes through its characteristics.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        /// <summary>The phone's Bluetooth; the phone stand-in gives each fresh phone its own.</summary>
        public static IBluetoothLE Current { get; set; } = new SimulatedBluetoothLE();
    }

    public class SimulatedBluetoothLE : IBluetoothLE
    {
        private BluetoothState _state = BluetoothState.On;

        /// <summary>
        /// Setting it is the phone's Bluetooth being switched: listeners are told of the change.
        /// </summary>
        public BluetoothState State
        {
            get => _state;
            set
            {
                if (_state == value)
                {
                    return;
                }
                _state = value;
                StateChanged?.Invoke(this, new BluetoothStateChangedArgs(value));
            }
        }

        public bool IsAvailable => true;

        public IAdapter Adapter { get; } = new SimulatedAdapter();

        public event EventHandler<BluetoothStateChangedArgs> StateChanged;
    }

    public class SimulatedAdapter : IAdapter
    {
        private CancellationTokenSource _scan;

        /// <summary>
        /// The devices in range.
        /// </summary>
        public List<SimulatedDevice> Devices { get; } = new List<SimulatedDevice>();

        public List<IDevice> ConnectedDevices { get; } = new List<IDevice>();

        public bool IsScanning { get; private set; }

        public int ScanTimeout { get; set; } = 10000;

        public ScanMode ScanMode { get; set; }

        public event EventHandler<DeviceEventArgs> DeviceDiscovered;

        public event EventHandler ScanTimeoutElapsed;

        /// <summary>
        /// Reports each device in range that advertises one of the services (when given) and
        /// passes the filter, then scans on until ScanTimeout (ScanTimeoutElapsed), a stop or a
        /// cancel.
        /// </summary>
        public async Task StartScanningForDevicesAsync(Guid[] serviceUuids = null, Func<IDevice, bool> deviceFilter = null, bool allowDuplicatesKey = false, CancellationToken cancellationToken = default)
        {
            if (IsScanning)
            {
                return;
            }
            IsScanning = true;
            _scan = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            var scan = _scan.Token;
            foreach (var device in Devices.ToList())
            {
                if (!scan.IsCancellationRequested && (serviceUuids == null || serviceUuids.Any(device.Advertises)) && (deviceFilter == null || deviceFilter(device)))
                {
                    DeviceDiscovered?.Invoke(this, new DeviceEventArgs { Device = device });
                }
            }
            try
            {
                await Task.Delay(ScanTimeout, scan);
                IsScanning = false;
                ScanTimeoutElapsed?.Invoke(this, EventArgs.Empty);
            }
            catch (TaskCanceledException)
            {
                IsScanning = false;
            }
        }

        public Task StopScanningForDevicesAsync()
        {
            _scan?.Cancel();
            IsScanning = false;
            return Task.CompletedTask;
        }

        public Task ConnectToDeviceAsync(IDevice device, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default)
        {
            if (!Devices.Contains(device))
            {
                throw new DeviceConnectionException("Device " + device.Id + " is out of range");
            }
            ConnectedDevices.Add(device);
            return Task.CompletedTask;
        }

        public Task DisconnectDeviceAsync(IDevice device)
        {
            ConnectedDevices.Remove(device);
            return Task.CompletedTask;
        }
    }

    public class SimulatedDevice : IDevice
    {
        public SimulatedDevice(Guid id, int rssi, params AdvertisementRecord[] advertisementRecords)
        {
            Id = id;
            Rssi = rssi;
            AdvertisementRecords = advertisementRecords;
        }

        public Guid Id { get; }

        public int Rssi { get; set; }

        public IReadOnlyList<AdvertisementRecord> AdvertisementRecords { get; }

        public List<SimulatedService> Services { get; } = new List<SimulatedService>();

        public Task<IService> GetServiceAsync(Guid id, CancellationToken cancellationToken = default) =>
            Task.FromResult<IService>(Services.FirstOrDefault(s => s.Id == id));

        internal bool Advertises(Guid service) => Services.Any(s => s.Id == service);
    }

    public class SimulatedService : IService
    {
        public SimulatedService(Guid id, params SimulatedCharacteristic[] characteristics)
        {
            Id = id;
            Characteristics = characteristics.ToList();
        }

        public Guid Id { get; }

        public List<SimulatedCharacteristic> Characteristics { get; }

        public Task<ICharacteristic> GetCharacteristicAsync(Guid id) =>
            Task.FromResult<ICharacteristic>(Characteristics.FirstOrDefault(c => c.Id == id));
    }

    public class SimulatedCharacteristic : ICharacteristic
    {
        private bool _notifying;

        public SimulatedCharacteristic(Guid id)
        {
            Id = id;
        }

        public Guid Id { get; }

        public byte[] Value { get; private set; }

        /// <summary>
        /// The simulated device's side: called with what the phone writes.
        /// </summary>
        public Action<byte[]> Written { get; set; }

        public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        public Task StartUpdatesAsync()
        {
            _notifying = true;
            return Task.CompletedTask;
        }

        public Task StopUpdatesAsync()
        {
            _notifying = false;
            return Task.CompletedTask;
        }

        public Task<bool> WriteAsync(byte[] data)
        {
            Value = data;
            Written?.Invoke(data);
            return Task.FromResult(true);
        }

        public Task<byte[]> ReadAsync() => Task.FromResult(Value);

        /// <summary>
        /// The simulated device sets a new value: the phone is notified when it asked for updates.
        /// </summary>
        public void Update(byte[] value)
        {
            Value = value;
            if (_notifying)
            {
                ValueUpdated?.Invoke(this, new CharacteristicUpdatedEventArgs(this));
            }
        }
    }
}
