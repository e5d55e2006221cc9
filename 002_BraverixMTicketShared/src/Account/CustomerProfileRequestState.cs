namespace Braverix.MTicket.Shared.Account
{
    /// <summary>
    /// État d'une demande de profil
    /// </summary>
    public enum CustomerProfileRequestState
    {
        /// <summary>
        /// Values start at 1, so a default of 0 matches no member.
        /// </summary>
        Pending = 1,
        Accepted = 2,
        Refused = 3,
        Processing = 4
    }
}
