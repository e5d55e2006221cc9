/*
 * Webhook payload for sending a named, titled message to one customer.
 */
namespace Braverix.MTicket.Shared.Webhooks
{
    public class SendMessagePayload
    {
        public int CustomerId { get; set; }
        public string MessageName { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
    }
}
