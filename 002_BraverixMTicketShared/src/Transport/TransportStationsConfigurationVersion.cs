namespace Braverix.MTicket.Shared.Transport
{
    using System.Collections.Generic;

    /// <summary>
    /// Type d'une version de la configuration de l'ensembles des stations de trasport
    /// </summary>
    public class TransportStationsConfigurationVersion
    {
        /// <summary>
        /// Numero de version
        /// </summary>
        public int Version { get; set; }

        /// <summary>
        /// Stations de transport du contenu (Ne peut pas être null)
        /// </summary>
        public IEnumerable<GroupedStop> Content { get; set; }
    }
}
