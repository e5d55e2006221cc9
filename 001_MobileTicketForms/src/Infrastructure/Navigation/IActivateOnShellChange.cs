namespace MobileTicket.Forms.Infrastructure.Navigation
{
    /// <summary>
    /// A page that reloads its content when it becomes the shown page again.
    /// </summary>
    public interface IActivateOnShellChange
    {
        void Activate();
    }
}
