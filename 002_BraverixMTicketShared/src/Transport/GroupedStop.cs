/*
 * Settable named stop with coordinates, whose Id is a sequence of strings rather than one.
 */
namespace Braverix.MTicket.Shared.Transport
{
    using System.Collections.Generic;

    public class GroupedStop
    {
        public IEnumerable<string> Id { get; set; }

        public string Name { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }
}
