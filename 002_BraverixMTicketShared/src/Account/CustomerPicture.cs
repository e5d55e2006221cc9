namespace Braverix.MTicket.Shared.Account
{
    /// <summary>
    /// Photo du compte utilisateur
    /// </summary>
    public class CustomerPicture
    {
        /// <summary>
        /// Image Bytes de la photo
        /// </summary>
        public byte[] Data { get; set; }
    }
}
