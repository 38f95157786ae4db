// Stand-in for Google Mobile Ads' AdView: a banner that "loads" on the game's next Update, takes
// its height and tells its listener; nothing is drawn and nothing is fetched.
using Android.Content;

namespace Android.Gms.Ads
{
    /// <summary>
    /// A banner view. LoadAd reports OnAdLoaded later, on the game's thread, to whatever listener
    /// is set by then, unless the banner was disposed first.
    /// </summary>
    public class AdView : Android.Views.View
    {
        private bool disposed;

        public AdView(Context context)
            : base(context)
        {
        }

        public AdSize AdSize { get; set; }

        public string AdUnitId { get; set; }

        public AdListener AdListener { get; set; }

        internal bool IsPaused { get; private set; }

        public void LoadAd(AdRequest request)
        {
            Microsoft.Xna.Framework.GameThread.Post(delegate
            {
                if (disposed)
                {
                    return;
                }

                Height = AdSize != null ? AdSize.HeightInPixels : 0;
                if (AdListener != null)
                {
                    AdListener.OnAdLoaded();
                }
            });
        }

        public void Resume()
        {
            IsPaused = false;
        }

        public void Pause()
        {
            IsPaused = true;
        }

        protected override void Dispose(bool disposing)
        {
            disposed = true;
            base.Dispose(disposing);
        }
    }
}
