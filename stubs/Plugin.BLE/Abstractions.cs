// Stands in for Plugin.BLE's contracts, event arguments and exceptions (Plugin.BLE 2.x shapes).
// No type here is named Device: the app's files that import these namespaces use Forms' Device.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;

namespace Plugin.BLE.Abstractions
{
    /// <summary>
    /// Only two record types here, unlike Plugin.BLE's AdvertisementRecordType, which also lists
    /// the other advertising data types; these two carry the Bluetooth advertising type codes as
    /// their values.
    /// </summary>
    public enum AdvertisementRecordType
    {
        UuidsComplete128Bit = 0x07,
        ManufacturerSpecificData = 0xFF
    }

    public class AdvertisementRecord
    {
        public AdvertisementRecord(AdvertisementRecordType type, byte[] data)
        {
            Type = type;
            Data = data;
        }

        public AdvertisementRecordType Type { get; }

        public byte[] Data { get; }
    }

    public struct ConnectParameters
    {
        public ConnectParameters(bool autoConnect = false, bool forceBleTransport = false)
        {
            AutoConnect = autoConnect;
            ForceBleTransport = forceBleTransport;
        }

        public bool AutoConnect { get; }

        public bool ForceBleTransport { get; }
    }
}

namespace Plugin.BLE.Abstractions.EventArgs
{
    /// <summary>
    /// Carries only the new state in this stub, while Plugin.BLE's arguments also carry OldState.
    /// </summary>
    public class BluetoothStateChangedArgs : System.EventArgs
    {
        public BluetoothStateChangedArgs(BluetoothState newState)
        {
            NewState = newState;
        }

        public BluetoothState NewState { get; }
    }

    public class DeviceEventArgs : System.EventArgs
    {
        public IDevice Device { get; set; }
    }

    public class CharacteristicUpdatedEventArgs : System.EventArgs
    {
        public CharacteristicUpdatedEventArgs(ICharacteristic characteristic)
        {
            Characteristic = characteristic;
        }

        public ICharacteristic Characteristic { get; }
    }
}

namespace Plugin.BLE.Abstractions.Exceptions
{
    /// <summary>
    /// Takes only a message in this stub, while Plugin.BLE's exception is built with the device's
    /// id and name and exposes them as DeviceId and DeviceName.
    /// </summary>
    public class DeviceConnectionException : Exception
    {
        public DeviceConnectionException(string message) : base(message)
        {
        }
    }
}

namespace Plugin.BLE.Abstractions.Contracts
{
    using Plugin.BLE.Abstractions.EventArgs;

    public enum BluetoothState
    {
        Unknown,
        Unavailable,
        Unauthorized,
        TurningOn,
        On,
        TurningOff,
        Off
    }

    public enum ScanMode
    {
        Passive,
        LowPower,
        Balanced,
        LowLatency
    }

    public interface IBluetoothLE
    {
        BluetoothState State { get; }

        bool IsAvailable { get; }

        IAdapter Adapter { get; }

        event EventHandler<BluetoothStateChangedArgs> StateChanged;
    }

    public interface IAdapter
    {
        bool IsScanning { get; }

        /// <summary>
        /// Length of a scan, in milliseconds.
        /// </summary>
        int ScanTimeout { get; set; }

        ScanMode ScanMode { get; set; }

        event EventHandler<DeviceEventArgs> DeviceDiscovered;

        event EventHandler ScanTimeoutElapsed;

        Task StartScanningForDevicesAsync(Guid[] serviceUuids = null, Func<IDevice, bool> deviceFilter = null, bool allowDuplicatesKey = false, CancellationToken cancellationToken = default);

        Task StopScanningForDevicesAsync();

        Task ConnectToDeviceAsync(IDevice device, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default);

        Task DisconnectDeviceAsync(IDevice device);
    }

    /// <summary>
    /// Holds only a few of Plugin.BLE's IDevice members; the library's device also has Name, State
    /// and a call to list all services.
    /// </summary>
    public interface IDevice
    {
        Guid Id { get; }

        int Rssi { get; }

        IReadOnlyList<AdvertisementRecord> AdvertisementRecords { get; }

        Task<IService> GetServiceAsync(Guid id, CancellationToken cancellationToken = default);
    }

    public interface IService
    {
        Task<ICharacteristic> GetCharacteristicAsync(Guid id);
    }

    public interface ICharacteristic
    {
        byte[] Value { get; }

        event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        Task StartUpdatesAsync();

        Task StopUpdatesAsync();

        Task<bool> WriteAsync(byte[] data);

        Task<byte[]> ReadAsync();
    }
}
