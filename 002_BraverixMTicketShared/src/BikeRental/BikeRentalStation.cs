namespace Braverix.MTicket.Shared.BikeRental
{
    using System;
    /// <summary>
    /// Type de station Velotam
    /// </summary>
    [Serializable]
    public class BikeRentalStation
    {
        /// <summary>
        /// Identifiant de station Cyclocity
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Nom de la station
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Type de borne
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Nombre d'emplacements total
        /// </summary>
        public int TotalSlots { get; set; }

        /// <summary>
        /// Nombre d'emplacements libres
        /// </summary>
        public int FreeSlots { get; set; }

        /// <summary>
        /// Nombre de véhicules disponibles
        /// </summary>
        public int AvailableBikes { get; set; }

        /// <summary>
        /// Latitude d'emplacement de la station
        /// </summary>
        public double Latitude { get; set; }

        /// <summary>
        /// Longitude d'emplacement de la station
        /// </summary>
        public double Longitude { get; set; }
    }
}
