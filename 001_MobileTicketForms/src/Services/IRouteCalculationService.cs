/*
 * Computes an itinerary between two latitude and longitude points for a given route profile.
 */
using System.Threading.Tasks;
using Braverix.MTicket.Shared.Itinerary;

namespace MobileTicket.Forms.Services
{
    public interface IRouteCalculationService
    {
        Task<ItineraryRoute> GetRoute(double fromLatitude, double fromLongitude, double toLatitude, double toLongitude, RouteProfile mode);
    }
}
