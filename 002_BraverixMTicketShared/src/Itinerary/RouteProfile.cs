/*
 * Route modes with implicit values: Foot is 0 and Bike is 1.
 */
namespace Braverix.MTicket.Shared.Itinerary
{
    public enum RouteProfile
    {
        Foot,
        Bike
    }
}
