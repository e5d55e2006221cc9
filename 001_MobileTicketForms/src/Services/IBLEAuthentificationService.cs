/*
 * Scans for BLE doors of one device type and reports proximity requirements, door status changes
 * and door openings through events; StopScanning ends the scan.
 */
using System;
using System.Threading.Tasks;

namespace MobileTicket.Forms.Services
{
    public interface IBLEAuthentificationService
    {
        event EventHandler<BLEDeviceProximityRequirementChanged> BLEDeviceProximityRequirementChanged;

        event EventHandler<BLEDoorStatusChanged> BLEDoorStatusChanged;

        event EventHandler<EventArgs> BLEDoorOpening;

        Task<bool> ScanForDoorsAsync(BleAccessDeviceType deviceTypeFilter);

        Task StopScanning();
    }
}
