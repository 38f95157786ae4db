// Stand-in for the Android support library's ContextCompat: gives a drawable for a resource id.
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Support.V4.Content
{
    /// <summary>
    /// Resource helpers.
    /// </summary>
    public static class ContextCompat
    {
        public static Drawable GetDrawable(Context context, int id)
        {
            return new Drawable(id);
        }
    }
}
