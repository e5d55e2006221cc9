/*
 * Returns the transport lines as Google Maps polylines to draw.
 */
using System.Collections.Generic;
using Xamarin.Forms.GoogleMaps;

namespace MobileTicket.Forms.Services.Transport
{
    public interface ITransportLinesProvider
    {
        List<Polyline> GetPolylines();
    }
}
