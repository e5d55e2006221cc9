/*
 * Holds one parking sensor's ID, its coordinates, and an occupancy flag that may be null.
 */
namespace MobileTicket.Forms.Services.Parking.Pmr
{
    public class PmrParkingSensor
    {
        public string Id        { get; set; }
        public double Latitude  { get; set; }
        public double Longitude { get; set; }
        public bool?  Occupied  { get; set; }
    }
}
