// Stand-in for Android's android.net.Uri: holds the address text.
namespace Android.Net
{
    /// <summary>
    /// An address, kept as written.
    /// </summary>
    public class Uri : Java.Lang.Object
    {
        private readonly string text;

        private Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public override string ToString()
        {
            return text;
        }
    }
}
