// Stand-in for Google Mobile Ads' AdSize: a smart banner is 50 pixels high here.
namespace Android.Gms.Ads
{
    /// <summary>
    /// A banner size.
    /// </summary>
    public class AdSize : Java.Lang.Object
    {
        private AdSize(int heightInPixels)
        {
            HeightInPixels = heightInPixels;
        }

        public static AdSize SmartBanner { get; } = new AdSize(50);

        internal int HeightInPixels { get; }
    }
}
