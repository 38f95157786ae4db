// Stand-in for Xamarin's Android.Runtime.JniHandleOwnership: there are no JNI handles here, so
// the value is only passed along.
namespace Android.Runtime
{
    /// <summary>
    /// How a wrapper takes over a JNI handle; ignored by the stand-ins.
    /// </summary>
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0
    }
}
