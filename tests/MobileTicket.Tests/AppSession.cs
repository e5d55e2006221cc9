using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Backend;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using MobileTicket.Forms;
using MobileTicket.PhoneStandIn;
using MobileTicket.Start;

namespace MobileTicket.Tests
{
    /// <summary>
    /// The app started as start/ starts it, on a fresh phone, against the backend replacement on a
    /// loopback port; commands go through the text screen as a person types them.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        private readonly StringWriter _output = new StringWriter();
        private readonly string _deviceDir = Path.Combine(Path.GetTempPath(), "mticket-test-" + Guid.NewGuid().ToString("N"));

        public AppSession()
        {
            Environment.SetEnvironmentVariable("MTICKET_DEVICE_DIR", _deviceDir);
            Server = BackendApp.Build(new[] { "--urls", "http://127.0.0.1:0" });
            Server.StartAsync().GetAwaiter().GetResult();
            Store = Server.Services.GetRequiredService<Store>();
            Environment.SetEnvironmentVariable("MTICKET_URI", Server.Urls.First());

            Phone.Init();
            App = new App(new StartSetup());
            Phone.Attach(App);
            App.SendStart();
            Screen = new TextScreen(TextReader.Null, _output);
            Phone.Settle(1000);
        }

        public WebApplication Server { get; }

        public Store Store { get; }

        public App App { get; }

        public TextScreen Screen { get; }

        /// <summary>Everything the text screen printed so far.</summary>
        public string Output => _output.ToString();

        /// <summary>Runs one text screen command, lets the app settle and returns the screen.</summary>
        public string Do(string command)
        {
            Screen.Execute(command);
            Phone.Settle();
            return Screen.Render();
        }

        /// <summary>
        /// Runs a command, then the phone's main thread until the screen shows one of the texts
        /// (answers come from the server, and some screens never go quiet while an animation runs).
        /// </summary>
        public string Until(string command, params string[] texts)
        {
            Screen.Execute(command);
            string screen = null;
            RunUntil(() => texts.Any((screen = Screen.Render()).Contains));
            return screen;
        }

        /// <summary>Runs the phone's main thread until the condition holds (at most 10 s).</summary>
        public static void RunUntil(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < 10000)
            {
                Phone.RunOne(10);
            }
        }

        /// <summary>Runs the phone's main thread until the task ends; gives its result or throws its error.</summary>
        public static T Wait<T>(Task<T> task)
        {
            Wait((Task)task);
            return task.GetAwaiter().GetResult();
        }

        public static void Wait(Task task)
        {
            while (!task.IsCompleted)
            {
                Phone.RunOne(10);
            }

            task.GetAwaiter().GetResult();
        }

        /// <summary>Runs app code off the phone's main thread, which goes on running meanwhile.</summary>
        public static T Run<T>(Func<Task<T>> work) => Wait(Task.Run(work));

        public static void Run(Func<Task> work) => Wait(Task.Run(work));

        public void Dispose()
        {
            // Off the phone's main thread: its queue is not pumped while the test ends.
            Task.Run(() => Server.StopAsync()).GetAwaiter().GetResult();
            Phone.Quit = true;
            // The home strip's tickets tick every second through the main queue; stopped so that
            // the next session's phone can go quiet.
            if (App.MainPage?.Navigation.NavigationStack.FirstOrDefault()?.BindingContext is MobileTicket.Forms.Content.ViewModels.HomePageMap.HomePageMapViewModel home)
            {
                foreach (var ticket in home.CurrentActivations)
                {
                    ticket.Dispose();
                }
            }

            try
            {
                Directory.Delete(_deviceDir, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
