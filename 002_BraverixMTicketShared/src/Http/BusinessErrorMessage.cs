namespace Braverix.MTicket.Shared.Http
{
    /// <summary>
    /// Business error message returned to the client.
    /// </summary>
    public class BusinessErrorMessage
    {
        /// <summary>
        /// Message d'erreur
        /// </summary>
        public string Message { get; set; }
    }
}
