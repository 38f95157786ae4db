// Stand-in for Google Play services' ConnectionResult: Success, and a failure that has no
// resolution (none is ever produced here).
using Android.App;

namespace Android.Gms.Common
{
    /// <summary>
    /// The outcome of a connection or availability check.
    /// </summary>
    public class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;

        private ConnectionResult()
        {
        }

        public bool HasResolution
        {
            get { return false; }
        }

        /// <summary>
        /// There is no resolution to start, so nothing happens.
        /// </summary>
        public void StartResolutionForResult(Activity activity, int requestCode)
        {
        }
    }
}
