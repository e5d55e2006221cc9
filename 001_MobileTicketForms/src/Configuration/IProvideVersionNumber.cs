namespace MobileTicket.Forms.Configuration
{
    /// <summary>
    /// Version of the installed app, as "major.minor.release".
    /// </summary>
    public interface IProvideVersionNumber
    {
        string Get();
    }
}
