// Stand-in for Android's android.os.Bundle: only passed around (always null from the host).
namespace Android.OS
{
    /// <summary>
    /// Saved state handed to OnCreate and OnConnected; holds nothing.
    /// </summary>
    public class Bundle : Java.Lang.Object
    {
    }
}
