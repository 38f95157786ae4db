// Stand-in for Android's android.widget.LinearLayout: a view group that holds its orientation and
// gravity.
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// Children in a row or a column.
    /// </summary>
    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context)
            : base(context)
        {
        }

        public Orientation Orientation { get; set; }

        internal GravityFlags Gravity { get; private set; }

        public void SetGravity(GravityFlags gravity)
        {
            Gravity = gravity;
        }
    }
}
