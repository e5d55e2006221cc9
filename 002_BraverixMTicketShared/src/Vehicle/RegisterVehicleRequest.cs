/*
 * Vehicle registration input; VehicleResult names the plate LicensePlate instead of NumberPlate.
 */
namespace Braverix.MTicket.Shared.Vehicle
{
    public class RegisterVehicleRequest
    {
        public string NumberPlate { get; set; }
        public string Name { get; set; }
        public bool IsPmr { get; set; }
    }
}
