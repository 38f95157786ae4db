// Stand-in for Android's android.widget.FrameLayout: a view group whose children are stacked.
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// Children on top of each other.
    /// </summary>
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context)
            : base(context)
        {
        }
    }
}
