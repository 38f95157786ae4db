// Stand-in for Android's android.util.TypedValue unit values.
namespace Android.Util
{
    /// <summary>
    /// The unit of a size.
    /// </summary>
    public enum ComplexUnitType
    {
        Pt = 3
    }
}
