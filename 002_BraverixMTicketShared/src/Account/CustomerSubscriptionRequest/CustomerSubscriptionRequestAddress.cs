/*
 * Plain settable data for a subscription request's postal address; InseeCode is nullable, while
 * Latitude and Longitude default to zero when unset.
 */
namespace Braverix.MTicket.Shared.Account.CustomerSubscriptionRequest
{
    public class CustomerSubscriptionRequestAddress
    {
        public string HouseNumber { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string PostalCode { get; set; }
        public int? InseeCode { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
