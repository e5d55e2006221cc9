// Stands in for the Bluetooth gate readers (park and ride, bike park) near the phone: each is a
// simulated device of the Plugin.BLE stand-in that advertises the door service and answers the
// app's certificate challenge. It opens only for a certificate signed by the CA whose public key
// the backend serves (GET test/ca-public-key at MTICKET_URI) and a challenge signed with that
// certificate's key. MTICKET_GATES names the gates in range ("ParkAndRide:3,BikePark:1"; a third
// field, the RSSI, makes the gate need proximity); MTICKET_BLUETOOTH=off starts with Bluetooth off.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;

using braverix.acesscontrol.crypto;

using MobileTicket.Forms.Services;

using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;

namespace MobileTicket.PhoneStandIn
{
    public class Gate : SimulatedDevice
    {
        private static readonly Guid ServiceUuid = new Guid("5a44c004-4112-4274-880e-cd9b3daedf8e");
        private static readonly Guid ChannelInUuid = new Guid("71f1ae4d-e1d1-438c-b05d-2c2c16abeaa7");
        private static readonly Guid ChannelOutUuid = new Guid("43c29edf-2f0a-4c43-aa22-489d169ec752");

        private readonly SimulatedCharacteristic _in = new SimulatedCharacteristic(ChannelInUuid);
        private readonly SimulatedCharacteristic _out = new SimulatedCharacteristic(ChannelOutUuid);
        private readonly Lazy<byte[]> _caPublicKey;
        private readonly List<byte> _received = new List<byte>();
        private Certificate _certificate;
        private ushort? _challenge;

        /// <summary>A gate of this kind and access id at this signal strength; proximity makes the app wait for -60 dBm or more.</summary>
        public Gate(BleAccessDeviceType type, ushort accessId, int rssi = -50, bool proximityRequired = false)
            : base(Guid.NewGuid(), rssi,
                new AdvertisementRecord(AdvertisementRecordType.UuidsComplete128Bit, ServiceUuid.ToByteArray(true)),
                new AdvertisementRecord(AdvertisementRecordType.ManufacturerSpecificData, new[] { (byte)type, (byte)accessId, (byte)(accessId >> 8), (byte)(proximityRequired ? 1 : 0) }))
        {
            Type = type;
            AccessId = accessId;
            var uri = new PhoneConfiguration().MTicketUri.TrimEnd('/') + "/test/ca-public-key";
            _caPublicKey = new Lazy<byte[]>(() => Convert.FromBase64String(Task.Run(() => new HttpClient().GetStringAsync(uri)).GetAwaiter().GetResult()));
            _out.Written = data => _in.Update(Answer(data));
            Services.Add(new SimulatedService(ServiceUuid, _in, _out));
        }

        public BleAccessDeviceType Type { get; }

        public ushort AccessId { get; }

        /// <summary>How many times the door opened.</summary>
        public int Openings { get; private set; }

        /// <summary>
        /// Gives the phone a fresh Bluetooth with the gates named by MTICKET_GATES in range, on
        /// unless MTICKET_BLUETOOTH is "off".
        /// </summary>
        public static void PutInRange()
        {
            var bluetooth = new SimulatedBluetoothLE();
            foreach (var gate in (Environment.GetEnvironmentVariable("MTICKET_GATES") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var fields = gate.Split(':');
                ((SimulatedAdapter)bluetooth.Adapter).Devices.Add(fields.Length > 2
                    ? new Gate(Enum.Parse<BleAccessDeviceType>(fields[0], true), ushort.Parse(fields[1]), int.Parse(fields[2]), true)
                    : new Gate(Enum.Parse<BleAccessDeviceType>(fields[0], true), ushort.Parse(fields[1])));
            }

            bluetooth.State = string.Equals(Environment.GetEnvironmentVariable("MTICKET_BLUETOOTH"), "off", StringComparison.OrdinalIgnoreCase) ? BluetoothState.Off : BluetoothState.On;
            CrossBluetoothLE.Current = bluetooth;
        }

        /// <summary>
        /// One packet from the phone: 00 + command, or 02 + total length (2 bytes) + chunk length +
        /// chunk of a longer command. The answer is 01 + status (00 ok) + the command's result;
        /// a chunk that does not end its command is acknowledged with 01 00.
        /// </summary>
        private byte[] Answer(byte[] packet)
        {
            byte[] command;
            if (packet.Length >= 4 && packet[0] == 0x02)
            {
                _received.AddRange(packet.Skip(4).Take(packet[3]));
                if (_received.Count < BitConverter.ToUInt16(packet, 1))
                {
                    return new byte[] { 0x01, 0x00 };
                }

                command = _received.ToArray();
                _received.Clear();
            }
            else if (packet.Length >= 3 && packet[0] == 0x00)
            {
                command = packet.Skip(1).ToArray();
            }
            else
            {
                return new byte[] { 0x01, 0x01 };
            }

            try
            {
                return new byte[] { 0x01, 0x00 }.Concat(Execute(command)).ToArray();
            }
            catch (Exception)
            {
                return new byte[] { 0x01, 0x01 };
            }
        }

        /// <summary>
        /// 00 01 + certificate (2-byte length): answers a 2-byte challenge. 00 02 + signature
        /// (1-byte length): answers the door status, 00 opened, 01 certificate not signed by the
        /// CA or expired, 02 challenge not signed with the certificate's key.
        /// </summary>
        private byte[] Execute(byte[] command)
        {
            if (command[0] == 0x00 && command[1] == 0x01)
            {
                _certificate = new Certificate(command.Skip(4).Take(BitConverter.ToUInt16(command, 2)).ToArray());
                _challenge = (ushort)RandomNumberGenerator.GetInt32(ushort.MaxValue + 1);
                return BitConverter.GetBytes(_challenge.Value);
            }

            if (command[0] == 0x00 && command[1] == 0x02 && _certificate != null && _challenge.HasValue)
            {
                var signature = command.Skip(3).Take(command[2]).ToArray();
                var challenge = BitConverter.GetBytes(_challenge.Value);
                _challenge = null;
                if (!_certificate.IsValid(_caPublicKey.Value) || _certificate.ExpieryDate < DateTime.UtcNow.Date)
                {
                    return new byte[] { 0x01 };
                }

                if (!Verifies(challenge, signature))
                {
                    return new byte[] { 0x02 };
                }

                Openings++;
                return new byte[] { 0x00 };
            }

            throw new InvalidOperationException("Unknown command");
        }

        private bool Verifies(byte[] data, byte[] signature)
        {
            try
            {
                return _certificate.VerifySignature(data, signature);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
