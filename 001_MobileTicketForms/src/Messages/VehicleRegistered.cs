/*
 * Holds a vehicle's number plate and name as two settable strings.
 */
namespace MobileTicket.Forms.Messages
{
    public class VehicleRegistered
    {
        public string NumberPlate { get; set; }
        public string Name { get; set; }

        public VehicleRegistered()
        {
        }
    }
}
