namespace Braverix.MTicket.Shared.Account
{
    /// <summary>
    /// Mail registration; ForceUpdate forces the change to go through.
    /// </summary>
    public class RegisterMailRequest
    {
        /// <summary>
        /// Adresse mail
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// TRUE pour forcer la mise a jour
        /// </summary>
        public bool ForceUpdate { get; set; }
    }
}
