using System.Diagnostics;

namespace MobileTicket.Forms.Infrastructure.Log
{
    /// <summary>
    /// Writes UX events to the trace listeners.
    /// </summary>
    public static class Logger
    {
        public static void Add(ContentPageUxEvent uxEvent)
        {
            Trace.WriteLine(uxEvent.Name, nameof(ContentPageUxEvent));
        }
    }
}
