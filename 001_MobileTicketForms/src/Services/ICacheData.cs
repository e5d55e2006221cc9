namespace MobileTicket.Forms.Services
{
    /// <summary>
    /// A provider holding a local cache that ProviderService can clear.
    /// </summary>
    public interface ICacheData
    {
        void ClearCache();
    }
}
