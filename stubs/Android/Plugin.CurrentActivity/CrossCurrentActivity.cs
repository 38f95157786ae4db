// Stand-in for Plugin.CurrentActivity's CrossCurrentActivity: holds the current activity.
using Android.App;

namespace Plugin.CurrentActivity
{
    /// <summary>
    /// Gives the object holding the current activity.
    /// </summary>
    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityHolder();

        private sealed class CurrentActivityHolder : ICurrentActivity
        {
            public Activity Activity { get; set; }
        }
    }

    /// <summary>
    /// The current activity, set by the application's lifecycle callbacks.
    /// </summary>
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
    }
}
