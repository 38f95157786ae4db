// Stand-in for Google Mobile Ads' AdListener: told when a banner has loaded.
namespace Android.Gms.Ads
{
    /// <summary>
    /// Banner events; the game overrides OnAdLoaded.
    /// </summary>
    public class AdListener : Java.Lang.Object
    {
        public virtual void OnAdLoaded()
        {
        }
    }
}
