/*
 * Records when a buying process started, as a local timestamp, and holds null when none is
 * running. Starting again overwrites the earlier time.
 */
using System;

namespace MobileTicket.Forms.Services
{
    public class ParkingTicketService : IParkingTicketService
    {
        public DateTimeOffset? StartBuyingProcessDate { get; private set; }

        public void StartBuyingProcess()
        {
            StartBuyingProcessDate = DateTimeOffset.Now;
        }

        public void EndOrResetBuyingProcess()
        {
            StartBuyingProcessDate = null;
        }
    }
}
