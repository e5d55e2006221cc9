namespace Braverix.MTicket.Shared.ConfigVersion
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Description d'un produit
    /// </summary>
    public class Product
    {
        /// <summary>
        /// Identifiant du produit
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Type du produit
        /// </summary>
        public int TypeId { get; set; }

        /// <summary>
        /// Nom du produit
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Decription du produit
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Date de début de validité de la possibilité de vente du produit
        /// </summary>
        public DateTimeOffset SaleStartDate { get; set; }

        /// <summary>
        /// Date de fin de validité de la possibilité de vente du produit
        /// </summary>
        public DateTimeOffset? SaleEndDate { get; set; }

        /// <summary>
        /// Information de TVA
        /// </summary>
        public ProductVAT Vat { get; set; }

        /// <summary>
        /// Contenu de l'image du produit
        /// </summary>
        public byte[] ImageContentBytes { get; set; }

        /// <summary>
        /// Prix d'achat pour différente date
        /// </summary>
        public IEnumerable<ProductPrice> Prices { get; set; }

        /// <summary>
        /// Périodes d'utilisations. Peut être null si la vente du produit n'est pas conditionné par une périodicité
        /// </summary>
        public IEnumerable<ProductUsablePeriod> UsablePeriods { get; set; }

        /// <summary>
        /// Ordre des produits dans la boutique. Un type null sera affiché en dernier (nouveaux produit)
        /// </summary>
        public int? DisplayOrder { get; set; }
    }
}
