namespace MobileTicket.Forms.Services
{
    /// <summary>
    /// Kind of BLE door, read from byte 0 of the reader's manufacturer data.
    /// </summary>
    public enum BleAccessDeviceType
    {
        Unknow = 0,
        BikePark = 1,
        ParkAndRide = 2
    }
}
