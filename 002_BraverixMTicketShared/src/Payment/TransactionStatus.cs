namespace Braverix.MTicket.Shared.Payment
{
    /// <summary>
    /// Status d'une transaction
    /// </summary>
    public enum TransactionStatus
    {
        /// <summary>
        /// La transaction vient d'être créée
        /// </summary>
        New = 1,

        /// <summary>
        /// Demande de validation 3D Secure
        /// </summary>
        PspStartSca = 2,
        
        /// <summary>
        /// Validation OK du paiement
        /// </summary>
        PspAuthorized = 3, 

        /// <summary>
        /// Value 6 is unused; keep values fixed, since they are exchanged as numbers.
        /// </summary>
        Delivered = 4, 
        
        /// <summary>
        /// Livraison de la transaction 
        /// </summary>
        PspCaptured = 5,  

        /// <summary>
        /// Not in FinalStatuses, so IsFinal returns false for a cancel.
        /// </summary>
        PspCanceled = 7,

        /// <summary>
        /// La transaction a failli
        /// </summary>
        Failed = 8,

        /// <summary>
        /// La transaction a réussie
        /// </summary>
        Succeeded = 9,

        /// <summary>
        /// La transaction est en erreur. Il est recommandé de laisser le client retenter l'opération pour forcer une tentative future de finalisation de paiement
        /// </summary>
        Error = 10,

        Pending = 11,

        WaitingFor3DSecureAuthentication = 12,

        Paid = 13,

        DelayedFinished = 14,

        Refused = 15,

        TimedOut = 16
    }
}
