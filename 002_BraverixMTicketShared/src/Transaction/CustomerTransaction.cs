namespace Braverix.MTicket.Shared.Transaction
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Purchase transaction; its total is the sum of the Amount of each Operation.
    /// </summary>
    public class CustomerTransaction
    {
        /// <summary>
        /// Indetifiant de la transaction
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Date de la transaction
        /// </summary>
        public DateTimeOffset Date { get; set; }

        /// <summary>
        /// Ensembles des opérations contribuant à la transaction
        /// </summary>
        public IEnumerable<CustomerTransactionOperation> Operations { get; set; }

    }
}
