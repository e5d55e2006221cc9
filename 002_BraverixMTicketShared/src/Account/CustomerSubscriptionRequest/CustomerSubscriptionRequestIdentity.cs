/*
 * Settable identity fields of a subscription request; BirthDate is a non-nullable DateTime, so
 * when unset it is DateTime.MinValue.
 */
namespace Braverix.MTicket.Shared.Account.CustomerSubscriptionRequest
{
    public class CustomerSubscriptionRequestIdentity
    {
        public string FirstName { get; set; }
        public string Name { get; set; }
        public System.DateTime BirthDate { get; set; }
        public string Email { get; set; }
        public bool AgreeToReceiveCommercials { get; set; }
    }
}
