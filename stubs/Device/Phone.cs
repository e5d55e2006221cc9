// Stands in for the Android phone's part of Xamarin.Forms (what Forms.Init and the renderers do on a
// device): the platform services, one main thread with its queue, the screen size, pages made
// platform-enabled and sent Appearing/Disappearing as they come and go, and the dialogs
// (alert, action sheet, prompt) that wait for an answer from the TextScreen.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace MobileTicket.PhoneStandIn
{
    public static class Phone
    {
        public const double ScreenWidth = 360, ScreenHeight = 780;

        private static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        private static readonly object Subscriber = new object();
        private static Thread _mainThread;
        private static PlatformServices _platform;
        private static List<Page> _shown = new List<Page>();
        private static int _busy;

        /// <summary>Alerts, action sheets and prompts waiting for an answer, oldest first.</summary>
        public static List<object> Dialogs { get; } = new List<object>();

        /// <summary>Toasts, notifications and opened links, in the order they came.</summary>
        public static List<string> Notices { get; } = new List<string>();

        /// <summary>Pages shown as dialogs over the app (IDisplayCustomAlertService), the last on top.</summary>
        public static List<Page> Overlays { get; } = new List<Page>();

        /// <summary>Whether the loading overlay (ILoadingPageService) is up.</summary>
        public static bool Loading { get; set; }

        public static bool Quit { get; set; }

        public static bool IsMainThread => Thread.CurrentThread == _mainThread;

        /// <summary>
        /// Makes the calling thread the main thread and sets up Forms; call before new App(...).
        /// Calling it again (one test after another) starts from an empty queue and screen.
        /// </summary>
        public static void Init()
        {
            while (Queue.TryTake(out _))
            {
            }

            Dialogs.Clear();
            Notices.Clear();
            Overlays.Clear();
            Loading = false;
            _shown = new List<Page>();
            Quit = false;
            _mainThread = Thread.CurrentThread;
            // A started app has no message subscribers yet: view models of an earlier app in this
            // process would otherwise hear this app's messages and call their own server.
            typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.NonPublic | BindingFlags.Static)?.Invoke(null, null);
            // Nor network listeners (pages of an earlier app detach theirs only when collected).
            typeof(Xamarin.Essentials.Connectivity).GetField(nameof(Xamarin.Essentials.Connectivity.ConnectivityChanged), BindingFlags.NonPublic | BindingFlags.Static)?.SetValue(null, null);
            Xamarin.Essentials.Connectivity.SetNetworkAccess(Xamarin.Essentials.NetworkAccess.Internet);
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (p, a) => Post(() => Dialogs.Add(a)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (p, a) => Post(() => Dialogs.Add(a)));
            MessagingCenter.Subscribe<Page, PromptArguments>(Subscriber, Page.PromptSignalName, (p, a) => Post(() => Dialogs.Add(a)));

            // A phone always has a language; where the system names none, it is English.
            if (CultureInfo.CurrentUICulture.Name.Length == 0)
            {
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("en-US");
            }

            SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
            Gate.PutInRange();
            if (_platform != null)
            {
                return;
            }

            Device.PlatformServices = _platform = new PlatformServices();

            // DependencyService scans the loaded assemblies once; the XAML loader (style sheets)
            // registers there, so it is loaded first, as all assemblies are on a device.
            Assembly.Load(typeof(Xamarin.Forms.Xaml.Extensions).Assembly.GetName());
            Device.Info = new ScreenInfo();
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
        }

        /// <summary>
        /// Puts the app on the screen: every element gets a (pretend) renderer, and each change of
        /// MainPage, modal stack or current page sends Disappearing/Appearing as a device does.
        /// </summary>
        public static void Attach(Application app)
        {
            app.DescendantAdded += (s, e) => Enable(e.Element);
            app.ModalPushing += (s, e) => EnableTree(e.Modal);
            app.ModalPushed += (s, e) => Post(ShowTopPages);
            app.ModalPopped += (s, e) => Post(ShowTopPages);
            app.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    Post(ShowTopPages);
                }
            };
            EnableTree(app.MainPage);
            Post(ShowTopPages);
        }

        /// <summary>The pages on screen, outermost (MainPage or top modal) to innermost.</summary>
        public static List<Page> TopPages()
        {
            var pages = new List<Page>();
            var main = Application.Current?.MainPage;
            for (var page = main?.Navigation.ModalStack.LastOrDefault() ?? main; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
            {
                pages.Add(page);
            }

            return pages;
        }

        public static void ShowOverlay(Page page)
        {
            EnableTree(page);
            page.Layout(new Rectangle(0, 0, ScreenWidth, ScreenHeight));
            Overlays.Add(page);
            page.SendAppearing();
        }

        public static void HideOverlay()
        {
            if (Overlays.Count > 0)
            {
                var page = Overlays[Overlays.Count - 1];
                Overlays.Remove(page);
                page.SendDisappearing();
            }
        }

        public static void Post(Action action) => Queue.Add(action);

        /// <summary>Shows a toast, notification or opened link (printed by the TextScreen).</summary>
        public static void Say(string notice) => Post(() => Notices.Add(notice));

        /// <summary>Counts work the app waits for outside the main queue (HTTP requests).</summary>
        public static IDisposable Busy()
        {
            Interlocked.Increment(ref _busy);
            return new Done();
        }

        /// <summary>Runs one queued action, waiting up to timeoutMs for one; false when none came.</summary>
        public static bool RunOne(int timeoutMs)
        {
            if (!Queue.TryTake(out var action, timeoutMs))
            {
                return false;
            }

            try
            {
                action();
            }
            catch (Exception e)
            {
                // On the phone this would end the app; here it is shown and the app goes on.
                Console.Error.WriteLine(e);
                Notices.Add("error: " + e.GetType().Name + ": " + e.Message);
            }

            return true;
        }

        /// <summary>
        /// Runs the main thread until the app has been quiet (nothing queued, no request under
        /// way) for quietMs, or maxMs have passed.
        /// </summary>
        public static void Settle(int quietMs = 200, int maxMs = 15000)
        {
            var total = Stopwatch.StartNew();
            var quiet = Stopwatch.StartNew();
            while (!Quit && total.ElapsedMilliseconds < maxMs && quiet.ElapsedMilliseconds < quietMs)
            {
                if (RunOne(10) || Volatile.Read(ref _busy) > 0)
                {
                    quiet.Restart();
                }
            }
        }

        private static void EnableTree(Element element)
        {
            if (element == null)
            {
                return;
            }

            Enable(element);
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                EnableTree(child);
            }
        }

        private static void Enable(Element element)
        {
            if (element is VisualElement visual)
            {
                visual.IsPlatformEnabled = true;
            }

            if (element is WebView web)
            {
                WebPage.Of(web);
            }

            if (element is Page page)
            {
                page.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == "CurrentPage")
                    {
                        Post(ShowTopPages);
                    }
                };
            }
        }

        private static void ShowTopPages()
        {
            var pages = TopPages();
            foreach (var page in Enumerable.Reverse(_shown).Where(p => !pages.Contains(p)))
            {
                page.SendDisappearing();
            }

            _shown = pages;
            foreach (var page in pages)
            {
                if (page.Width <= 0)
                {
                    page.Layout(new Rectangle(0, 0, ScreenWidth, ScreenHeight));
                }

                page.SendAppearing();
            }
        }

        private class Done : IDisposable
        {
            public void Dispose() => Interlocked.Decrement(ref _busy);
        }

        /// <summary>Async continuations started on the main thread come back through its queue.</summary>
        private class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Phone.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread)
                {
                    d(state);
                    return;
                }

                var done = new ManualResetEventSlim();
                Phone.Post(() =>
                {
                    try
                    {
                        d(state);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }

            public override SynchronizationContext CreateCopy() => this;
        }

        private class PlatformServices : IPlatformServices
        {
            private static readonly HttpClient Http = new HttpClient();
            private static readonly HashSet<Timer> Timers = new HashSet<Timer>();

            public bool IsInvokeRequired => !IsMainThread;

            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => Post(action);

            public Ticker CreateTicker() => new FrameTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

            /// <summary>Android's sizes in dp.</summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Header: return 96;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Caption: return 12;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            /// <summary>
            /// What a renderer would measure: text at about half an em per character, wrapped
            /// to the width offered; other views 40 x 40.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                var text = view is Label label ? label.Text ?? label.FormattedText?.ToString()
                    : view is Button button ? button.Text
                    : view is InputView input ? input.Text ?? input.Placeholder ?? string.Empty
                    : view is Picker picker ? picker.Title ?? string.Empty
                    : null;
                if (text == null)
                {
                    return new SizeRequest(new Size(Math.Min(40, widthConstraint), Math.Min(40, heightConstraint)));
                }

                var fontSize = (double)view.GetValue(Label.FontSizeProperty);
                var width = Math.Max(1, text.Length) * fontSize * 0.55 + 8;
                var lines = Math.Ceiling(width / widthConstraint);
                return new SizeRequest(new Size(Math.Min(width, widthConstraint), lines * fontSize * 1.3 + 8));
            }

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);

            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("Application.Properties is not used by the app.");

            public void OpenUriAction(Uri uri) => Say("link: " + uri);

            /// <summary>The callback runs on the main thread, again after each interval while it returns true.</summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => Post(() =>
                {
                    if (callback())
                    {
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                    }
                    else
                    {
                        lock (Timers)
                        {
                            Timers.Remove(timer);
                        }

                        timer.Dispose();
                    }
                }));
                lock (Timers)
                {
                    Timers.Add(timer);
                }

                timer.Change(interval, Timeout.InfiniteTimeSpan);
            }

            public void QuitApplication() => Quit = true;
        }

        /// <summary>Animation frames every 16 ms on the main thread.</summary>
        private class FrameTicker : Ticker
        {
            private Timer _timer;

            protected override void EnableTimer() => _timer = new Timer(_ => Post(() => SendSignals(16)), null, 16, 16);

            protected override void DisableTimer()
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        private class ScreenInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(ScreenWidth * ScalingFactor, ScreenHeight * ScalingFactor);

            public override Size ScaledScreenSize => new Size(ScreenWidth, ScreenHeight);

            public override double ScalingFactor => 3;
        }

        private class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }
}
