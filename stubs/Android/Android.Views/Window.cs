// Stand-in for Android's android.view.Window: gives the activity's decor view.
namespace Android.Views
{
    /// <summary>
    /// An activity's window; its decor view is a plain view.
    /// </summary>
    public class Window : Java.Lang.Object
    {
        internal Window()
        {
            DecorView = new View();
        }

        public View DecorView { get; }
    }
}
