/*
 * Builds the path of each local cache file in the app data folder and deletes them all on request.
 * Every property joins the folder and the file name again each time it is read.
 */
using System.IO;
using Xamarin.Essentials;

namespace MobileTicket.Forms.Configuration
{
    /// <summary>
    /// Files of the local caches, all in the app data folder.
    /// </summary>
    public static class FilePaths
    {
        /// <summary>
        /// Nothing is cached in this class. A changed AppDataDirectory is picked up on the next
        /// read.
        /// </summary>
        public static string ACTIVATIONS => Path.Combine(FileSystem.AppDataDirectory, "activations.dat");
        public static string BIKE_RENTAL_TICKET_CURRENT => Path.Combine(FileSystem.AppDataDirectory, "bike_rental_ticket_current.json");
        public static string CONTRACTS => Path.Combine(FileSystem.AppDataDirectory, "contracts.json");
        public static string CUSTOMERPICTURE => Path.Combine(FileSystem.AppDataDirectory, "customer_picture.dat");
        public static string CUSTOMERPROFILES => Path.Combine(FileSystem.AppDataDirectory, "customer_profiles.dat");
        public static string PARKING_ASSETS => Path.Combine(FileSystem.AppDataDirectory, "parking_assets.json");
        public static string PARKING_TICKETS_CURRENTS => Path.Combine(FileSystem.AppDataDirectory, "parking_tickets_currents.json");
        public static string TRANSPORT_STATIONS => Path.Combine(FileSystem.AppDataDirectory, "transport_stations.json");
        public static string TRAVEL_TICKET => Path.Combine(FileSystem.AppDataDirectory, "travel_ticket.json");
        public static string VEHICLES => Path.Combine(FileSystem.AppDataDirectory, "vehicles.json");

        /// <summary>
        /// Deletes every cache file; missing files are skipped.
        /// </summary>
        public static void ClearFiles()
        {
            // This array must list every path above. A cache file left out here survives
            // ClearFiles.
            foreach (var path in new[] { ACTIVATIONS, BIKE_RENTAL_TICKET_CURRENT, CONTRACTS, CUSTOMERPICTURE, CUSTOMERPROFILES, PARKING_ASSETS, PARKING_TICKETS_CURRENTS, TRANSPORT_STATIONS, TRAVEL_TICKET, VEHICLES })
            {
                // File.Delete ignores a missing file, but throws if the folder is missing or the
                // file is in use. That stops the loop and leaves the remaining files in place.
                File.Delete(path);
            }
        }
    }
}
