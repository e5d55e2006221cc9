namespace Braverix.MTicket.Shared.Payment
{
    using System;

    /// <summary>
    /// Informations de paiement
    /// </summary>
    public abstract class TransactionRequestBase
    {
        /// <summary>
        /// Identifiant de la carte de crédit enregistrée
        /// </summary>
        public int? CreditCardId { get; set; }

        /// <summary>
        /// Informations d'une carte de crédit non-enregistrée
        /// </summary>
        public CreateCreditCard UnsavedCreditCard { get; set; }

        /// <summary>
        /// Opération : Unité unique d'achat avec un produit
        /// </summary>
        public class TransactionOperation
        {
            /// <summary>
            /// Indentifiant du produit de test
            /// </summary>
            public int ProductId { get; set; }

            /// <summary>
            /// Quantité achetée
            /// </summary>
            public int Quantity { get; set; }

            /// <summary>
            /// Date de debut de validation. Doit être renseigne pour un ticket de type QRCode.
            /// </summary>
            public DateTimeOffset? StartDate { get; set; }

            /// <summary>
            /// Date de fin de validation. Doit être renseigne pour un ticket de type QRCode.
            /// </summary>
            public DateTimeOffset? EndDate { get; set; }
        }

    }

    /// <summary>
    /// Requête de création d'une transaction d'achat
    /// </summary>
    public class BackOfficeTransportTransactionRequest : TransactionRequest
    {
        /// <summary>
        /// Identifiant du client
        /// </summary>
        public int CustomerId { get; set; }
        /// <summary>
        /// Identifiant de l'agent
        /// </summary>
        public int AgentId { get; set; }
    }
}
