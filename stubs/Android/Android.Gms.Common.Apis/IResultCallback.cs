// Stand-in for Google Play services' ResultCallback: receives a pending result.
namespace Android.Gms.Common.Apis
{
    /// <summary>
    /// Told the result of a pending call.
    /// </summary>
    public interface IResultCallback
    {
        void OnResult(Java.Lang.Object result);
    }
}
