// Stand-in for Google Play services' GoogleApiAvailability: the services are always available.
using Android.Content;

namespace Android.Gms.Common
{
    /// <summary>
    /// Reports Play services as present.
    /// </summary>
    public class GoogleApiAvailability : Java.Lang.Object
    {
        private GoogleApiAvailability()
        {
        }

        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Context context)
        {
            return ConnectionResult.Success;
        }
    }
}
