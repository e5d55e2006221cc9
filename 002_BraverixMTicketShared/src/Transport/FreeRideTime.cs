/*
 * Free ride window for one product, bounded by start and end offsets.
 */
namespace Braverix.MTicket.Shared.Transport
{
    using System;

    public class FreeRideTime
    {
        public int ProductId { get; set; }
        public DateTimeOffset StartDate { get; set; }
        public DateTimeOffset EndDate { get; set; }
    }
}
