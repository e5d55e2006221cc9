using System;
using System.Collections.Generic;

namespace Braverix.MTicket.Shared.ConfigVersion
{
    /// <summary>
    /// Type d'une version de la configuration de l'ensembles des produits
    /// </summary>
    public class ProductsConfigurationVersion
    {
        /// <summary>
        /// Numero de version
        /// </summary>
        public int Version { get; set; }

        /// <summary>
        /// Dictionaire des produits indexés par culture (Ne peut pas être null)
        /// </summary>
        public IDictionary<string, IEnumerable<Product>> ProductsByCulture { get; set; }
    }
}
