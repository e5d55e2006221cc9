using System.Collections.Generic;

namespace MobileTicket.Forms.Content.Models
{
    /// <summary>
    /// Stop pin; PlatformsId holds the ids of every platform grouped under the stop.
    /// </summary>
    public class TransportPlatformPinInformationModel : HomePagePin
    {
        public IEnumerable<string> PlatformsId { get; set; }
    }
}
