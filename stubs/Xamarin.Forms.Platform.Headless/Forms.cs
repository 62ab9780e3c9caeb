// Stands in for Xamarin.Forms' Android platform (Forms.Init and its services): one main thread, no renderers, animations end at once.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Headless
{
    public static class Forms
    {
        internal static MainLoop Loop;
        internal static bool Quit;

        // What the activity's Forms.Init does; the calling thread becomes the main thread.
        public static void Init()
        {
            Loop = new MainLoop();
            Quit = false;
            SynchronizationContext.SetSynchronizationContext(Loop);
            Device.PlatformServices = new PlatformServices();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            Screen.Listen();
            // A fresh start shows no popup from an earlier run.
            PopupNavigation.Instance.PopAllAsync();
        }

        public static void LoadApplication(Application application) => application.SendStart();
    }

    // The main thread's queue: posts wait here until the screen runs them.
    class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();

        public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

        public bool IsEmpty => queue.Count == 0;

        public bool RunOne(int timeoutMs)
        {
            if (!queue.TryTake(out var work, timeoutMs))
                return false;
            try
            {
                work.Item1(work.Item2);
            }
            catch (Exception e)
            {
                Console.Out.WriteLine("ERROR " + e.Message);
            }
            return true;
        }
    }

    class NoTicker : Ticker
    {
        public override bool SystemEnabled => false;
        protected override void EnableTimer() { }
        protected override void DisableTimer() { }
    }

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    class PlatformServices : IPlatformServices
    {
        readonly HashSet<Timer> timers = new HashSet<Timer>();

        /// <summary>
        /// These are fixed answers: no call is ever marshalled to the main thread and the theme is
        /// always Light, whereas Android checks the calling thread and reports the system theme.
        /// </summary>
        public bool IsInvokeRequired => false;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Forms.Loop.Post(_ => action(), null);

        public Ticker CreateTicker() => new NoTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: case NamedSize.Caption: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                case NamedSize.Title: return 22;
                case NamedSize.Header: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);

        /// <summary>
        /// Throws instead of returning the app's isolated storage as the Android platform does.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        /// <summary>
        /// Writes an OPEN line instead of starting an activity for the URI.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.Out.WriteLine("OPEN " + uri.OriginalString);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Forms.Loop.Post(__ => { if (timers.Contains(timer) && !callback()) { timers.Remove(timer); timer.Dispose(); } }, null), null, interval, interval);
            timers.Add(timer);
        }

        public void QuitApplication() => Forms.Quit = true;

        /// <summary>
        /// Every view measures 100 by 40 whatever its content and constraints; Android measures the
        /// native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));
    }
}
