// Stand-in for Android's android.content.Context: the type that activities are passed as.
namespace Android.Content
{
    /// <summary>
    /// Base of Activity and Application; holds nothing.
    /// </summary>
    public class Context : Java.Lang.Object
    {
    }
}
