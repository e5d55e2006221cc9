/*
 * Event payloads for Bluetooth access devices. One announces a connected device with its type,
 * proximity need and distance; one reports a change in proximity requirement; one reports door
 * status with an optional error message.
 */
using System;
using Plugin.BLE.Abstractions.Contracts;

namespace MobileTicket.Forms.Services
{
    public class BLEDeviceConnectedEventArgs : EventArgs
    {
        public Guid Id { get; set; }
        public IDevice Device { get; set; }
        public string Name { get; internal set; }
        public BleAccessDeviceType Type { get; internal set; }
        
        public bool ProximityRequired { get; internal set; }
        public double Distance { get; internal set; }
    }

    public class BLEDeviceProximityRequirementChanged : EventArgs
    {
        public bool NeedToBeCloser { get; set; }
        public double Distance { get; set; }
    }

    public class BLEDoorStatusChanged : EventArgs {
        public BleDoorStatus Status { get; set; }
        public string ErrorMessage { get; set; }

        public enum BleDoorStatus
        {
            Opened,
            /// <summary>
            /// Open has the same value as Opened, so both names match the same status. Closed is
            /// the next value.
            /// </summary>
            Open = Opened,
            Closed
        }
    }
}
