namespace Braverix.MTicket.Shared.Payment
{
    using System.Collections.Generic;

    /// <summary>
    /// Requête de création d'une transaction d'achat
    /// </summary>
    public class TransactionRequest : TransactionRequestBase
    {
        /// <summary>
        /// Ensemble des opérations composants la transaction
        /// </summary>
        public IEnumerable<TransactionOperation> Operations { get; set; }
    }
}
