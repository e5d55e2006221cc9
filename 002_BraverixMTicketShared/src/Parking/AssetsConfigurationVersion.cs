using System;
using System.Collections.Generic;

namespace Braverix.MTicket.Shared.Parking
{
    /// <summary>
    /// Type d'une version de la configuration de l'ensembles des bornes de parking
    /// </summary>
    public class AssetsConfigurationVersion
    {
        /// <summary>
        /// Date de mise a jour
        /// </summary>
        public DateTimeOffset UpdatedAt { get; set; }

        /// <summary>
        /// Borne de parking du contenu (Ne peut pas être null)
        /// </summary>
        public IEnumerable<Asset> Content { get; set; }

        /// <summary>
        /// Numero de version
        /// </summary>
        public int Version { get; set; }
    }
}
