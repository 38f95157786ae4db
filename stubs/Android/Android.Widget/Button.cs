// Stand-in for Android's android.widget.Button: a text view that is clicked through its click
// listener (a console dialog lists it as a choice).
using Android.Content;

namespace Android.Widget
{
    /// <summary>
    /// A button.
    /// </summary>
    public class Button : TextView
    {
        public Button(Context context)
            : base(context)
        {
        }
    }
}
