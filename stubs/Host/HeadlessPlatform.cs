// Host stand-in: the headless Xamarin.Forms platform that does the phone's part (UI thread with its
// queue and timers, device info, system resources, alerts, page appearing), with no renderers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Orders.Host
{
    /// <summary>
    /// An alert, action sheet or prompt that the app asked the platform to show. Answer takes the
    /// index of the button tapped (a prompt's text is Typed); Cancel is what hardware back does.
    /// </summary>
    public class Dialog
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string Placeholder { get; set; }
        public string Typed { get; set; }
        public List<string> Buttons { get; } = new List<string>();
        public Action<int> Answer { get; set; }
        public Action Cancel { get; set; }
    }

    public static class HeadlessPlatform
    {
        private static UiThread _ui;
        private static int _httpInFlight;
        private static readonly ConcurrentDictionary<object, DateTime> _timers = new ConcurrentDictionary<object, DateTime>();
        private static int _appStarts;
        private static List<Page> _shown = new List<Page>();

        /// <summary>Messages the platform shows outside the page: opened URIs, crashes, quit.</summary>
        public static ConcurrentQueue<string> Messages { get; } = new ConcurrentQueue<string>();

        /// <summary>Exceptions that escaped to the UI thread (a phone would have crashed).</summary>
        public static List<Exception> Errors { get; } = new List<Exception>();

        /// <summary>Alerts, action sheets and prompts now showing, the last on top.</summary>
        public static List<Dialog> Dialogs { get; } = new List<Dialog>();

        public static bool QuitRequested { get; internal set; }

        public static bool IsUiThread => _ui != null && Thread.CurrentThread == _ui.Thread;

        /// <summary>Sets Xamarin.Forms up on the headless platform (once per process).</summary>
        public static void Init()
        {
            lock (Dialogs)
            {
                if (_ui != null)
                {
                    return;
                }
                Device.PlatformServices = new HeadlessPlatformServices();
                Device.Info = new HeadlessDeviceInfo();
                Device.SetIdiom(Enum.Parse<TargetIdiom>(Xamarin.Essentials.DeviceInfo.Idiom.ToString()));
                Device.SetFlowDirection(FlowDirection.LeftToRight);
                DependencyService.Register<ISystemResourcesProvider, HeadlessResources>();
                DiagnosticListener.AllListeners.Subscribe(new HttpCounter());
                _ui = new UiThread();
                Invoke(SubscribeDialogs);
            }
        }

        /// <summary>Creates the application on the UI thread and starts it as a phone would.</summary>
        public static Application Start(Func<Application> create)
        {
            Dialogs.Clear();
            Messages.Clear();
            // The timers of an app started before end with it, as with its process on a phone.
            Interlocked.Increment(ref _appStarts);
            _timers.Clear();
            var app = Invoke(create);
            Invoke(app.SendStart);
            Settle(1000);
            return app;
        }

        public static void Post(Action action) => _ui.Post(_ => action(), null);

        public static void Invoke(Action action) => Invoke(() => { action(); return true; });

        /// <summary>Runs func on the UI thread and waits for its result (or its exception).</summary>
        public static T Invoke<T>(Func<T> func) => IsUiThread ? func() : Run(() => Task.FromResult(func())).GetAwaiter().GetResult();

        /// <summary>Runs async work on the UI thread; the task ends when the work does.</summary>
        public static Task Run(Func<Task> work) => Run(async () => { await work(); return true; });

        public static Task<T> Run<T>(Func<Task<T>> work)
        {
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(async () =>
            {
                try { tcs.SetResult(await work()); }
                catch (Exception e) { tcs.SetException(e); }
            });
            return tcs.Task;
        }

        /// <summary>
        /// Waits until the UI thread has nothing queued, no HTTP request is out and no timer is due
        /// within a second, and that has held for quietMs. Returns false on timeout.
        /// </summary>
        public static bool Settle(int quietMs = 300, int timeoutMs = 30000)
        {
            var watch = Stopwatch.StartNew();
            var quietSince = watch.ElapsedMilliseconds;
            while (watch.ElapsedMilliseconds < timeoutMs)
            {
                var soon = DateTime.UtcNow.AddSeconds(1);
                if (!_ui.IsIdle || _httpInFlight > 0 || _timers.Values.Any(t => t < soon))
                {
                    quietSince = watch.ElapsedMilliseconds;
                }
                else if (watch.ElapsedMilliseconds - quietSince >= quietMs)
                {
                    return true;
                }
                Thread.Sleep(20);
            }
            return false;
        }

        /// <summary>Lets timers and tasks run for the given time, then settles.</summary>
        public static void Wait(double seconds)
        {
            Thread.Sleep(TimeSpan.FromSeconds(seconds));
            Settle();
        }

        /// <summary>The page shown under popups: top modal page, else MainPage, down to the leaf (a FlyoutPage's detail, or its flyout while presented).</summary>
        public static IEnumerable<Page> PageChain() => Chain(true);

        private static IEnumerable<Page> Chain(bool menu)
        {
            var app = Application.Current;
            var page = app?.NavigationProxy.ModalStack.LastOrDefault() ?? app?.MainPage;
            while (page != null)
            {
                yield return page;
                page = page switch
                {
                    FlyoutPage f => menu && f.IsPresented ? f.Flyout : f.Detail,
                    NavigationPage n => n.CurrentPage,
                    TabbedPage t => t.CurrentPage,
                    _ => null
                };
            }
        }

        public static IReadOnlyList<Page> Popups => PopupNavigation.Instance.PopupStack;

        /// <summary>What renderers do before a page is drawn: its views laid out on the screen.</summary>
        internal static void LayOut(Page page)
        {
            foreach (var view in page.Descendants().OfType<VisualElement>())
            {
                view.IsPlatformEnabled = true;
            }
            page.Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize));
            page.ForceLayout();
        }

        // What a renderer does when pages come on and off the screen.
        internal static void UpdateShown()
        {
            if (Application.Current == null)
            {
                return;
            }
            // An open flyout covers its detail page without making it disappear.
            var shown = Chain(false).Union(Chain(true)).Concat(Popups).ToList();
            foreach (var page in _shown.Where(p => !shown.Contains(p)))
            {
                page.SendDisappearing();
            }
            foreach (var page in shown.Where(p => !_shown.Contains(p)))
            {
                page.IsPlatformEnabled = true;
                page.SendAppearing();
            }
            _shown = shown;
            foreach (var page in shown.OfType<ContentPage>())
            {
                WebViewLoader.Update(page);
            }
        }

        private static void Crash(Exception e)
        {
            Errors.Add(e);
            Messages.Enqueue("crash: " + e);
        }

        // What Page.DisplayAlert, DisplayActionSheet and DisplayPromptAsync ask of the platform.
        // MessagingCenter holds its subscribers weakly: this one lives as long as the platform.
        private static readonly object DialogSubscriber = new object();

        private static void SubscribeDialogs()
        {
            var me = DialogSubscriber;
            MessagingCenter.Subscribe<Page, AlertArguments>(me, Page.AlertSignalName, (p, a) =>
                Show(a.Title, a.Message, null, new[] { a.Accept, a.Cancel }, (i, d) => a.SetResult(a.Accept != null && i == 0), () => a.SetResult(false)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(me, Page.ActionSheetSignalName, (p, a) =>
                Show(a.Title, null, null, new[] { a.Destruction }.Concat(a.Buttons ?? new string[0]).Append(a.Cancel), (i, d) => a.SetResult(d.Buttons[i]), () => a.SetResult(a.Cancel)));
            MessagingCenter.Subscribe<Page, PromptArguments>(me, Page.PromptSignalName, (p, a) =>
                Show(a.Title, a.Message, a.Placeholder ?? a.InitialValue ?? "", new[] { a.Accept, a.Cancel }, (i, d) => a.SetResult(i == 0 ? d.Typed ?? a.InitialValue : null), () => a.SetResult(null)));
        }

        private static void Show(string title, string message, string placeholder, IEnumerable<string> buttons, Action<int, Dialog> answer, Action cancel)
        {
            var dialog = new Dialog { Title = title, Message = message, Placeholder = placeholder, Cancel = cancel };
            dialog.Buttons.AddRange(buttons.Where(b => b != null));
            dialog.Answer = i => answer(i, dialog);
            Dialogs.Add(dialog);
        }

        internal static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var key = new object();
            var appStart = _appStarts;
            Timer timer = null;
            timer = new Timer(_ => Post(() =>
            {
                if (appStart == _appStarts && callback())
                {
                    _timers[key] = DateTime.UtcNow + interval;
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    _timers.TryRemove(key, out var _);
                    timer.Dispose();
                }
            }));
            _timers[key] = DateTime.UtcNow + interval;
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        private class UiThread : SynchronizationContext
        {
            private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
            private volatile bool _busy;

            public Thread Thread { get; }

            public bool IsIdle => !_busy && _queue.Count == 0;

            public UiThread()
            {
                Thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
                Thread.Start();
            }

            public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

            public override SynchronizationContext CreateCopy() => this;

            private void Loop()
            {
                SetSynchronizationContext(this);
                foreach (var action in _queue.GetConsumingEnumerable())
                {
                    _busy = true;
                    try
                    {
                        action();
                        if (_queue.Count == 0)
                        {
                            UpdateShown();
                        }
                    }
                    catch (Exception e)
                    {
                        Crash(e);
                    }
                    _busy = false;
                }
            }
        }

        private class HttpCounter : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                {
                    listener.Subscribe(this);
                }
            }

            public void OnNext(KeyValuePair<string, object> e) => Interlocked.Add(ref _httpInFlight,
                e.Key == "System.Net.Http.HttpRequestOut.Start" ? 1 : e.Key == "System.Net.Http.HttpRequestOut.Stop" ? -1 : 0);

            public void OnCompleted() { }

            public void OnError(Exception error) { }
        }
    }

    public class HeadlessPlatformServices : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();

        public bool IsInvokeRequired => !HeadlessPlatform.IsUiThread;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => HeadlessPlatform.Post(action);

        public Ticker CreateTicker() => new HeadlessTicker();

        // Every assembly of the program, loaded, so that XAML and DependencyService find the app's types.
        public Assembly[] GetAssemblies()
        {
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                try { Assembly.Load(AssemblyName.GetAssemblyName(file)); }
                catch (Exception) { }
            }
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();
        }

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) =>
            Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        // Android's sizes in dp.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
            size == NamedSize.Default ? (typeof(Entry).IsAssignableFrom(targetElementType) ? 18 : 14)
            : new[] { 0, 10, 14, 17, 22, 16, 96, 24, 16, 12 }[(int)size];

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("no isolated storage on the host stand-in");

        public void OpenUriAction(Uri uri) => HeadlessPlatform.Messages.Enqueue("open " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback) => HeadlessPlatform.StartTimer(interval, callback);

        public void QuitApplication()
        {
            HeadlessPlatform.QuitRequested = true;
            HeadlessPlatform.Messages.Enqueue("the app quit");
        }

        // Text views measure lines of 8 dp characters, 20 dp high; others take what they are given.
        // A label wraps to its width: up to MaxLines when set, else to one line when it truncates
        // or does not wrap, as Label documents.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var label = view as Label;
            var text = label?.Text ?? (view as Button)?.Text ?? "";
            var lines = 1;
            if (label != null && !double.IsInfinity(widthConstraint) && widthConstraint >= 8)
            {
                var perLine = (int)(widthConstraint / 8);
                lines = Math.Max(1, (text.Length + perLine - 1) / perLine);
                var wraps = label.LineBreakMode == LineBreakMode.WordWrap || label.LineBreakMode == LineBreakMode.CharacterWrap;
                lines = label.MaxLines > 0 ? Math.Min(lines, label.MaxLines) : wraps ? lines : 1;
            }
            return new SizeRequest(new Size(Math.Min(text.Length * 8, widthConstraint), 20 * lines));
        }
    }

    // Animations end at once, as on a phone with animations turned off.
    internal class HeadlessTicker : Ticker
    {
        private Timer _timer;

        public override bool SystemEnabled => false;

        protected override void EnableTimer() =>
            _timer = new Timer(_ => HeadlessPlatform.Post(() => SendSignals(16)), null, 16, 16);

        protected override void DisableTimer() => _timer?.Dispose();
    }

    internal class HeadlessDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    // The styles that Device.Styles names, as Android's resources provider gives them.
    internal class HeadlessResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            var sizes = new[] { (Device.Styles.TitleStyleKey, 24), (Device.Styles.SubtitleStyleKey, 16), (Device.Styles.BodyStyleKey, 14),
                (Device.Styles.CaptionStyleKey, 12), (Device.Styles.ListItemTextStyleKey, 16), (Device.Styles.ListItemDetailTextStyleKey, 14) };
            foreach (var (key, size) in sizes)
            {
                resources[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = (double)size } } };
            }
            return resources;
        }
    }
}
