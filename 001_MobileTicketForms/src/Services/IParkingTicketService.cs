/*
 * Marks the start and end of a parking purchase, exposing its start date or null.
 */
using System;

namespace MobileTicket.Forms.Services
{
    public interface IParkingTicketService
    {
        DateTimeOffset? StartBuyingProcessDate { get; }

        void StartBuyingProcess();

        void EndOrResetBuyingProcess();
    }
}
