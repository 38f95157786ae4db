// Stand-in for Google Play Games' Games class: the API token, sign-out and the snapshots client
// (local files, see LocalSnapshots).
using Android.Gms.Common.Apis;
using Android.Gms.Games.Snapshot;

namespace Android.Gms.Games
{
    /// <summary>
    /// Entry points of the Games API.
    /// </summary>
    public static class GamesClass
    {
        public static Api API { get; } = new Api("Games.API");

        public static ISnapshots Snapshots { get; } = new LocalSnapshots();

        /// <summary>
        /// The local player needs no sign-out; GoogleApiClient.Disconnect ends the session.
        /// </summary>
        public static void SignOut(GoogleApiClient client)
        {
        }
    }
}
