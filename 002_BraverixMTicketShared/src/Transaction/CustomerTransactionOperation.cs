namespace Braverix.MTicket.Shared.Transaction
{
    /// <summary>
    /// One line of a customer transaction.
    /// </summary>
    public class CustomerTransactionOperation
    {
        /// <summary>
        /// Type de produit impliqué par l'operation
        /// </summary>
        public int ProductType { get; set; }

        /// <summary>
        /// Ammount en Euro
        /// </summary>
        public decimal Amount { get; set; }
    }
}
