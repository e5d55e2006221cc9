/*
 * Returns the contract shown for quick access to a transport ticket.
 */
using MobileTicket.Forms.Content.Models;

namespace MobileTicket.Forms.Services.Transport
{
    public interface IQuickAccessTransportTicketProvider
    {
        DisplayedContract GetQuickAccessContract();
    }
}
