namespace Braverix.MTicket.Shared.ConfigVersion
{
    /// <summary>
    /// Image brut d'un produit
    /// </summary>
    public class Image
    {
        /// <summary>
        /// Identifiant de l'image sur le serveur
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Contenu de l'imgage
        /// </summary>
        public byte[] Content { get; set; }
    }
}
