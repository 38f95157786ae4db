// Stand-in for Android's android.widget.LinearLayout orientation values.
namespace Android.Widget
{
    /// <summary>
    /// Row or column.
    /// </summary>
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }
}
