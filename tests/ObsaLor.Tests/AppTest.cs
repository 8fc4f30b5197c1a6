using System;
using System.IO;
using Android.App;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObsaLor.Tests
{
    /// <summary>
    /// The app as its users run it: launched through the Android stand-in, with its Personal
    /// folder ($HOME) in a temporary folder.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        protected readonly string Home = Path.Combine(Path.GetTempPath(), "obsalor-" + Guid.NewGuid().ToString("N"));
        Launcher launcher;

        protected AppTest()
        {
            Directory.CreateDirectory(Home);
            Environment.SetEnvironmentVariable("HOME", Home);
        }

        protected Launcher App => launcher ??= Launcher.Start(typeof(ObsaLor.App).Assembly);

        protected T View<T>(Element page, string name) where T : Element =>
            App.Run(() => page.FindByName<T>(name));

        public virtual void Dispose()
        {
            launcher?.Dispose();
            Directory.Delete(Home, true);
        }
    }
}
