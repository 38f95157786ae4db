// Stand-in for Android's android.content.pm launch-mode, orientation and config-change values,
// used only as [Activity] attribute arguments.
using System;

namespace Android.Content.PM
{
    /// <summary>
    /// How an activity is launched.
    /// </summary>
    public enum LaunchMode
    {
        SingleInstance = 3
    }

    /// <summary>
    /// The orientation an activity asks for.
    /// </summary>
    public enum ScreenOrientation
    {
        FullUser = 13
    }

    /// <summary>
    /// Configuration changes an activity handles itself.
    /// </summary>
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }
}
