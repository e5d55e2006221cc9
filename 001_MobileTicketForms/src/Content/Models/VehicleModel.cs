using Braverix.MTicket.Shared.Vehicle;

namespace MobileTicket.Forms.Content.Models
{
    /// <summary>
    /// Vehicle chosen for a parking order or held by a parking ticket.
    /// </summary>
    public class VehicleModel
    {
        public string Name { get; }

        public string LicensePlate { get; }

        public bool IsPmr { get; }

        public VehicleModel(VehicleResult vehicle) : this(vehicle.Name, vehicle.LicensePlate, vehicle.IsPmr)
        {
        }

        public VehicleModel(string name, string licensePlate, bool isPmr)
        {
            Name = name;
            LicensePlate = licensePlate;
            IsPmr = isPmr;
        }
    }
}
