// Stand-in for the host: does what Android does to start and use the app, as Robolectric does for
// Java apps. It starts the activity marked MainLauncher = true on the UI thread, runs a caller's
// actions there, waits until a condition holds, reads and answers dialogs and presses back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.OS;
using Xamarin.Forms;

namespace Android.App
{
    public sealed class Launcher : IDisposable
    {
        readonly Looper looper;

        Launcher()
        {
            looper = new Looper();
            Looper.Main = looper;
        }

        public Activity Activity { get; private set; }

        /// <summary>Exceptions that reached the UI thread: each of them would end the app on a phone.</summary>
        public IReadOnlyList<Exception> Errors => looper.Errors.ToList();

        /// <summary>Creates the app's MainLauncher activity and calls its OnCreate on the UI thread.</summary>
        public static Launcher Start(Assembly app)
        {
            Type main = app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var launcher = new Launcher();
            launcher.Run(() =>
            {
                launcher.Activity = (Activity)Activator.CreateInstance(main);
                launcher.Activity.PerformCreate(new Bundle());
            });
            return launcher;
        }

        public void Run(Action action) => looper.Send(_ => action(), null);

        public T Run<T>(Func<T> func)
        {
            T result = default;
            Run(() => { result = func(); });
            return result;
        }

        /// <summary>The page on top of the screen: the last modal page, else the main page's current one.</summary>
        public Page CurrentPage => Run(() =>
        {
            Page main = Application.Current.MainPage;
            var modals = main.Navigation.ModalStack;
            return Screen.Top(modals.Count > 0 ? modals[modals.Count - 1] : main);
        });

        public IReadOnlyList<Dialog> Dialogs => Run(() => Screen.Current.Dialogs.ToList());

        /// <summary>Waits for a dialog, taps its button and gives the dialog back.</summary>
        public Dialog Answer(string button, int timeoutMs = 10000)
        {
            WaitUntil(() => Screen.Current.Dialogs.Count > 0, timeoutMs);
            return Run(() =>
            {
                Dialog dialog = Screen.Current.Dialogs[0];
                dialog.Answer(button);
                Screen.Current.Dialogs.RemoveAt(0);
                return dialog;
            });
        }

        public void WaitUntil(Func<bool> condition, int timeoutMs = 10000)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (true)
            {
                if (!looper.Errors.IsEmpty)
                    throw new AggregateException("The app crashed", looper.Errors);
                if (Run(condition))
                    return;
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("Condition not met; on screen: " + CurrentPage?.GetType().Name +
                        "; dialogs: " + string.Join(" | ", Dialogs));
                Thread.Sleep(20);
            }
        }

        /// <summary>The back key: the top page handles it, else the activity finishes.</summary>
        public void PressBack() => Run(() =>
        {
            Page main = Application.Current.MainPage;
            var modals = main.Navigation.ModalStack;
            Page top = modals.Count > 0 ? modals[modals.Count - 1] : main;
            if (!top.SendBackButtonPressed())
                Activity.Finish();
        });

        public void Dispose() => looper.Quit();
    }
}
