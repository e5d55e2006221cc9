using System;

using MobileTicket.Forms;
using MobileTicket.PhoneStandIn;

namespace MobileTicket.Start
{
    /// <summary>
    /// Does MainActivity's part: sets up the phone stand-in, creates and starts the app, and runs
    /// the text screen on the console until quit.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Phone.Init();
            var app = new App(new StartSetup());
            Phone.Attach(app);
            app.SendStart();
            new TextScreen(Console.In, Console.Out) { Echo = Console.IsInputRedirected }.Run();
        }
    }
}
