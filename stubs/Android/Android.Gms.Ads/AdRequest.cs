// Stand-in for Google Mobile Ads' AdRequest and its builder: an empty request.
namespace Android.Gms.Ads
{
    /// <summary>
    /// A request for an ad; carries nothing.
    /// </summary>
    public class AdRequest : Java.Lang.Object
    {
        private AdRequest()
        {
        }

        /// <summary>
        /// Builds an empty request.
        /// </summary>
        public class Builder : Java.Lang.Object
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }
}
