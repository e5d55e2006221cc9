/*
 * Vehicle as returned: the registration fields plus an integer Id.
 */
namespace Braverix.MTicket.Shared.Vehicle
{
    public class VehicleResult
    {
        public int Id { get; set; }
        public string LicensePlate { get; set; }
        public string Name { get; set; }
        public bool IsPmr { get; set; }
    }
}
