/*
 * Passenger addition request naming an activation id and an activation count.
 */
namespace Braverix.MTicket.Shared.Transport
{
    public class AddPassengerToProductRequest
    {
        public int ActivationCount { get; set; }
        public int ActivationId { get; set; }
    }
}
