/*
 * Holds fixed string keys, one per app event, each returning a string spelled exactly like its own
 * property name, such as VehicleCreated returning "VehicleCreated".
 */
namespace MobileTicket.Forms.Messages
{

    public static class AppMessage
    {
        /// <summary>
        /// Each expression-bodied property returns the same literal on every read, so code that
        /// compares keys by value sees them as equal; changing a literal without its name, or the
        /// reverse, makes the two differ.
        /// </summary>
        public static string TravelTicketActivated => "TravelTicketActivated";

        public static string TravelTicketActivationUpdated => "TravelTicketActivationUpdated";

        public static string CreditCardCreated => "CreditCardCreated";

        public static string VehicleCreated => "VehicleCreated";

        public static string ContractCreated => "ContractCreated";

        public static string ContractsUpdated => "ContractsUpdated";
        public static string TravelTicketPassengerAdded => "TravelTicketPassengerAdded";

        public static string ParkingTicketCreated => "ParkingTicketCreated";

        public static string UserAccountUpdated => "UserAccountUpdated";

        public static string VehicleDeleted => "VehicleDeleted";

        public static string BikeRentalTicketCreated => "BikeRentalTicketCreated";

        public static string CustomerProfileUpdate => "CustomerProfileUpdate";

        public static string OpenBikeParkClosed => "OpenBikeParkClosed";

        public static string OpenParkAndRideClosed => "OpenParkAndRideClosed";

        public static string TravelStationsLoaded => "TravelStationsLoaded";
    }
}
