// Stand-in for Android's android.graphics.drawables.Drawable: holds its resource id and bounds;
// nothing is drawn.
namespace Android.Graphics.Drawables
{
    /// <summary>
    /// A drawable loaded from a resource id.
    /// </summary>
    public class Drawable : Java.Lang.Object
    {
        internal Drawable(int resourceId)
        {
            ResourceId = resourceId;
        }

        internal int ResourceId { get; }

        internal int Left { get; private set; }

        internal int Top { get; private set; }

        internal int Right { get; private set; }

        internal int Bottom { get; private set; }

        public void SetBounds(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }
}
