/*
 * Decodes fixed byte positions from a Bluetooth LE device's manufacturer-specific advertisement
 * data: byte 0 is the device type, bytes 1 and 2 an unsigned 16-bit access id, and byte 3 a
 * proximity flag. Each public method fetches the payload again through GetCustomData and returns a
 * default when it is missing or too short.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MobileTicket.Forms.Services;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;

namespace MobileTicket.Forms.ExtensionMethods
{
    public static class BLEDeviceExtension
    {
        #region Fields
        /// <summary>
        /// Known access ids map to display names; GetDeviceName shows any other id as its number.
        /// </summary>
        private static Dictionary<ushort, string> AccessName = new Dictionary<ushort, string>() { { 1, "Bureau DSI" }, { 2, "Parking Jeune Parque" } };
        #endregion

        #region Public method
        private static byte[] GetCustomData(this IDevice device)
        {
            // If a device advertises several manufacturer-specific records, only the first is
            // used.
            var customRecord = device.AdvertisementRecords.FirstOrDefault(a => a.Type == AdvertisementRecordType.ManufacturerSpecificData);
            return customRecord?.Data;
        }

        /// <summary>
        /// Retrive name of accedd
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public static string GetDeviceName(this IDevice device)
        {
            var data = device.GetCustomData();
            if (data == null || data.Length < 3) return null;

            // BitConverter follows the machine's byte order; on a little-endian device, bytes 0x05
            // 0x00 at positions 1 and 2 give id 5.
            var id = BitConverter.ToUInt16(data, 1);

            if (AccessName.TryGetValue(id, out var name))
            {
                return name;
            }
            return id.ToString();
        }

        public static BleAccessDeviceType GetDeviceType(this IDevice device)
        {
            var data = device.GetCustomData();
            if (data == null || data.Length == 0) return BleAccessDeviceType.Unknow;

            int type = data[0];

            // Type bytes not declared in BleAccessDeviceType map to Unknow.
            if (!Enum.IsDefined(typeof(BleAccessDeviceType), type))
            {
                return BleAccessDeviceType.Unknow;
            }

            return (BleAccessDeviceType)type;
        }

        public static bool GetDeviceProximityRequired(this IDevice device)
        {
            var data = device.GetCustomData();
            // The flag needs at least four bytes, and only the exact value 1 counts as required.
            if (data == null || data.Length <= 3) return false;

            return data[3] == 1;
        }
        
        public static uint GetDeviceAccessId(this IDevice device)
        {
            var data = device.GetCustomData();
            if (data == null || data.Length < 3) return 0;

            // This is the same decoding as GetDeviceName, widened to uint, and 0 stands for a
            // missing or short payload.
            return BitConverter.ToUInt16(data, 1);
        }
        #endregion
    }
}
