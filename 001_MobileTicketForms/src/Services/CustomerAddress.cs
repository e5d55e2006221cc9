namespace MobileTicket.Forms.Services
{
    /// <summary>
    /// Postal address the server holds for the customer (api/account/profile/useraddress).
    /// </summary>
    public class CustomerAddress : Braverix.MTicket.Shared.Account.CustomerSubscriptionRequest.CustomerSubscriptionRequestAddress
    {
    }
}
