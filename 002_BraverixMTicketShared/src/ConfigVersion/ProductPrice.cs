using System;

namespace Braverix.MTicket.Shared.ConfigVersion
{
    /// <summary>
    /// Type de prix d'achat
    /// </summary>
    public class ProductPrice
    {
        /// <summary>
        /// Date d'application du prix d'achat
        /// </summary>
        public DateTimeOffset ApplicationDate { get; set; }

        /// <summary>
        /// Montant du prix
        /// </summary>
        public decimal Amount { get; set; }
    }
}
