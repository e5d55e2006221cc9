namespace MobileTicket.Forms.Configuration
{
    /// <summary>
    /// Address of the ticketing API and the client credentials used to sign in to it.
    /// </summary>
    public interface IProvideMTicketInformation
    {
        string MTicketUri { get; }

        string ClientId { get; }

        string ClientSecret { get; }

        /// <summary>
        /// Base address of the address search service of the resident form, with a trailing slash.
        /// </summary>
        string AddressSearchUri { get; }
    }
}
