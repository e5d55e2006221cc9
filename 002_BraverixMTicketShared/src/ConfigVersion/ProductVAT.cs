namespace Braverix.MTicket.Shared.ConfigVersion
{
    /// <summary>
    /// Information de taxe TVA
    /// </summary>
    public class ProductVAT
    {
        /// <summary>
        /// Nom du taux TVA
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Taux de TVA en pourcentage. Ex : 19.6%
        /// </summary>
        public decimal Rate { get; set; }
    }
}
