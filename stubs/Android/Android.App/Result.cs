// Stand-in for Android's activity result codes (android.app.Activity.RESULT_*).
namespace Android.App
{
    /// <summary>
    /// The result an activity hands back to OnActivityResult.
    /// </summary>
    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }
}
