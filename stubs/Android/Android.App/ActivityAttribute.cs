// Stand-in for Xamarin's Android.App.ActivityAttribute: the manifest entry of an activity. The
// host looks for MainLauncher = true.
using System;
using Android.Content.PM;

namespace Android.App
{
    /// <summary>
    /// Marks an activity class; the values are only stored.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public bool MainLauncher { get; set; }

        public string Icon { get; set; }

        public string Theme { get; set; }

        public bool AlwaysRetainTaskState { get; set; }

        public LaunchMode LaunchMode { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }
    }
}
