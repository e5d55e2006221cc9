namespace MobileTicket.Forms.Services.CustomerSubscriptionRequest
{
    /// <summary>
    /// Holds the resident request being filled in.
    /// </summary>
    public interface ICustomerSubscriptionRequestProvider
    {
        CustomerSubscriptionRequest CurrentSubscriptionRequest { get; }
    }
}
