// Stand-in for Android's android.view system UI, status bar and gravity values.
using System;

namespace Android.Views
{
    /// <summary>
    /// System UI flags (View.SYSTEM_UI_FLAG_*).
    /// </summary>
    [Flags]
    public enum SystemUiFlags
    {
        HideNavigation = 2,
        Fullscreen = 4,
        Immersive = 2048,
        ImmersiveSticky = 4096
    }

    /// <summary>
    /// The type of View.SystemUiVisibility; the game stores SystemUiFlags in it.
    /// </summary>
    public enum StatusBarVisibility
    {
        Visible = 0,
        Hidden = 1
    }

    /// <summary>
    /// Where content sits in its layout.
    /// </summary>
    [Flags]
    public enum GravityFlags
    {
        CenterHorizontal = 1,
        Top = 48
    }
}
