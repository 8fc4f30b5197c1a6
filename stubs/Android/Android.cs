// Stand-in for the Android device: only the Android types and members the app's files use.
// There is no Android workload or emulator here.
using System;

namespace Android.Content
{
    public class Context
    {
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum ScreenOrientation
    {
        Portrait = 1
    }
}

namespace Android.OS
{
    public sealed class Bundle
    {
    }
}

namespace Android.App
{
    public class Activity : Android.Content.Context
    {
        /// <summary>True once Finish or FinishAffinity ended the activity.</summary>
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }

        /// <summary>Called by the launcher as Android does when the activity starts.</summary>
        internal void PerformCreate(Android.OS.Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        public void Finish()
        {
            IsFinishing = true;
        }

        /// <summary>Ends this activity and the ones below it in its task: the whole app here.</summary>
        public void FinishAffinity()
        {
            Finish();
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }
}

// The app imports these namespaces; nothing in them is used.
namespace Android.Runtime
{
    internal static class Namespace
    {
    }
}

namespace Android.Views
{
    internal static class Namespace
    {
    }
}

namespace Android.Widget
{
    internal static class Namespace
    {
    }
}
