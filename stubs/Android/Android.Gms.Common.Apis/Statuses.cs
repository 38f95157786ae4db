// Stand-in for Google Play services' Status (Xamarin's Statuses): a status code.
namespace Android.Gms.Common.Apis
{
    /// <summary>
    /// The status of a result; the codes are in GamesStatusCodes.
    /// </summary>
    public class Statuses : Java.Lang.Object
    {
        internal Statuses(int statusCode)
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; }
    }
}
