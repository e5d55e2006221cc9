namespace Braverix.MTicket.Shared.Transport
{
    /// <summary>
    /// Type de requete d'activation depuis un contrat
    /// </summary>
    public class ContractActivationRequest
    {
        /// <summary>
        /// Identifiant du contrat
        /// </summary>
        public long ContractId { get; set; }

        /// <summary>
        /// Identifiant du produit à activer
        /// </summary>
        public int ProductId { get; set; }
    }
}
