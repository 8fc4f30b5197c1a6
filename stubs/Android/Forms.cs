// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android): Forms.Init and
// FormsAppCompatActivity make Xamarin.Forms work with no renderer, as the platform does on a phone:
// one UI thread, shown pages platform-enabled with Appearing/Disappearing, dialogs kept open until
// answered, the back key.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static bool subscribed;

        public static Android.Content.Context Context { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            Context = activity;
            // The app's own folder, which a phone always has.
            Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            if (subscribed)
                return;
            subscribed = true;
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Forms), Page.AlertSignalName,
                (page, alert) => Screen.Current?.Open(new Dialog(alert)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(typeof(Forms), Page.ActionSheetSignalName,
                (page, sheet) => Screen.Current?.Open(new Dialog(sheet)));
        }

        class PhoneInfo : DeviceInfo
        {
            /// <summary>
            /// Fixed screen metrics in this stub, whereas Android reports the real display of the
            /// device.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class LooperTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer() =>
                timer = new Timer(_ => Looper.Main.Post(__ => SendSignals(), null), null, 16, 16);

            protected override void DisableTimer() => timer?.Dispose();
        }

        class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => SynchronizationContext.Current != Looper.Main;
            public string RuntimePlatform => Device.Android;
            /// <summary>
            /// Always Light in this stub, whereas on Android it follows the system's dark or light
            /// setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => Looper.Main.Post(_ => action(), null);

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => Looper.Main.Post(__ =>
                {
                    if (!callback())
                        timer.Dispose();
                }, null), null, interval, interval);
            }

            public Ticker CreateTicker() => new LooperTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) =>
                Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 12;
                    case NamedSize.Large: return 22;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
                await new HttpClient().GetStreamAsync(uri, cancellationToken);

            /// <summary>
            /// Throws in this stub, unlike Android, which gives the app's isolated store.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

            /// <summary>
            /// Throws in this stub, unlike Android, which opens the URI in another app through an
            /// intent.
            /// </summary>
            public void OpenUriAction(Uri uri) => throw new NotSupportedException();

            public void QuitApplication() => (Context as Activity)?.Finish();

            /// <summary>
            /// Always a zero size in this stub, because no native view exists to measure, whereas
            /// Android measures the renderer's view.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
                new SizeRequest(new Size(0, 0));
        }
    }

    /// <summary>An alert or action sheet that stays open until it is answered, as a user taps one of its buttons.</summary>
    public sealed class Dialog
    {
        readonly AlertArguments alert;
        readonly ActionSheetArguments sheet;

        internal Dialog(AlertArguments alert)
        {
            this.alert = alert;
            Title = alert.Title;
            Message = alert.Message;
            Buttons = new[] { alert.Accept, alert.Cancel }.Where(b => b != null).ToArray();
        }

        internal Dialog(ActionSheetArguments sheet)
        {
            this.sheet = sheet;
            Title = sheet.Title;
            Buttons = new[] { sheet.Destruction }.Concat(sheet.Buttons).Append(sheet.Cancel).Where(b => b != null).ToArray();
        }

        public string Title { get; }
        public string Message { get; }
        public string[] Buttons { get; }

        public override string ToString() => Title + ": " + Message + " [" + string.Join("/", Buttons) + "]";

        internal void Answer(string button)
        {
            if (!Buttons.Contains(button))
                throw new ArgumentException("The dialog has no button " + button + ": " + this);
            if (alert != null)
                alert.SetResult(button == alert.Accept);
            else
                sheet.SetResult(button);
        }
    }

    /// <summary>
    /// What the phone shows: after each piece of work on the UI thread, every page on screen is
    /// platform-enabled and gets Appearing, and every page that left the screen gets Disappearing.
    /// </summary>
    sealed class Screen
    {
        internal static Screen Current;

        List<Page> shown = new List<Page>();
        internal readonly List<Dialog> Dialogs = new List<Dialog>();

        internal void Open(Dialog dialog) => Dialogs.Add(dialog);

        internal void Refresh()
        {
            Page main = Application.Current?.MainPage;
            if (main == null)
                return;
            var modals = main.Navigation.ModalStack;
            var now = new List<Page>();
            Collect(modals.Count > 0 ? modals[modals.Count - 1] : main, now);
            foreach (Page page in shown.Where(p => !now.Contains(p)))
                page.SendDisappearing();
            foreach (Page page in now.Where(p => !shown.Contains(p)))
                page.SendAppearing();
            shown = now;
        }

        /// <summary>The page on top, where a tap or the back key goes.</summary>
        internal static Page Top(Page page)
        {
            switch (page)
            {
                case NavigationPage navigation: return Top(navigation.CurrentPage);
                case MasterDetailPage masterDetail: return Top(masterDetail.Detail);
                default: return page;
            }
        }

        static void Collect(Page page, List<Page> pages)
        {
            if (page == null)
                return;
            page.IsPlatformEnabled = true;
            pages.Add(page);
            if (page is NavigationPage navigation)
            {
                foreach (Page stacked in navigation.Navigation.NavigationStack)
                    stacked.IsPlatformEnabled = true;
                Collect(navigation.CurrentPage, pages);
            }
            else if (page is MasterDetailPage masterDetail)
            {
                Collect(masterDetail.Master, pages);
                Collect(masterDetail.Detail, pages);
            }
        }
    }

    /// <summary>The UI thread, like Android's main looper: it runs posted work one item at a time.</summary>
    sealed class Looper : SynchronizationContext
    {
        internal static Looper Main;

        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;
        internal readonly ConcurrentQueue<Exception> Errors = new ConcurrentQueue<Exception>();
        internal Action AfterEach;

        internal Looper()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (Action work in queue.GetConsumingEnumerable())
            {
                try
                {
                    work();
                    AfterEach?.Invoke();
                }
                catch (Exception ex)
                {
                    // On a phone an exception that reaches the looper ends the app; here it is kept for the caller.
                    Errors.Enqueue(ex);
                }
            }
        }

        public override void Post(SendOrPostCallback callback, object state)
        {
            if (!queue.IsAddingCompleted)
                queue.Add(() => callback(state));
        }

        public override void Send(SendOrPostCallback callback, object state)
        {
            if (Thread.CurrentThread == thread)
            {
                callback(state);
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try { callback(state); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                }, null);
                done.Wait();
            }
            if (error != null)
                throw new TargetInvocationException(error.Message, error);
        }

        internal void Quit() => queue.CompleteAdding();
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        /// <summary>
        /// Kept but never read in this stub, whereas the Android activity inflates these layouts
        /// for its tabs and toolbar.
        /// </summary>
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>Shows the application: its pages go on the screen of the UI thread.</summary>
        protected void LoadApplication(Application application)
        {
            // The application argument is ignored in this stub, which only hooks the screen
            // refresh to the UI thread, whereas Android sets up a renderer for the app's main
            // page.
            var screen = new Screen();
            Screen.Current = screen;
            Looper.Main.AfterEach = screen.Refresh;
        }
    }
}
