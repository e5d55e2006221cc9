namespace MobileTicket.Forms.Configuration
{
    /// <summary>
    /// 3-D Secure settings of the payment flow.
    /// </summary>
    public interface IProvide3DSecureInformation
    {
    }
}
