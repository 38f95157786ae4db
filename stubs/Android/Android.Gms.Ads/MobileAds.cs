// Stand-in for Google Mobile Ads' MobileAds: there is nothing to initialise.
using Android.Content;

namespace Android.Gms.Ads
{
    /// <summary>
    /// Ads set-up.
    /// </summary>
    public static class MobileAds
    {
        public static void Initialize(Context context, string applicationCode)
        {
        }
    }
}
