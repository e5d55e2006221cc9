namespace MobileTicket.Forms.Infrastructure.Log
{
    /// <summary>
    /// A page event of the user's path through the app, e.g. "CompleteOrderView Appearing".
    /// </summary>
    public class ContentPageUxEvent
    {
        public string Name { get; }

        public ContentPageUxEvent(string name)
        {
            Name = name;
        }
    }
}
