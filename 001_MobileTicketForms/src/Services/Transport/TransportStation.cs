/*
 * Holds a versioned collection of grouped stops. GroupedStop adds nothing to the shared type it
 * extends.
 */
using System.Collections.Generic;

namespace MobileTicket.Forms.Services.Transport
{
    public class TransportStationsConfigurationVersion
    {
        public int Version { get; set; }

        public IEnumerable<GroupedStop> Content { get; set; }
    }

    public class GroupedStop : Braverix.MTicket.Shared.Transport.GroupedStop
    {
    }
}
