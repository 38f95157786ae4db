// Stand-in for Google Play Games' Snapshots client interface (GamesClass.Snapshots).
using Android.Gms.Common.Apis;

namespace Android.Gms.Games.Snapshot
{
    /// <summary>
    /// Opens, saves and deletes named snapshots.
    /// </summary>
    public interface ISnapshots
    {
        /// <summary>
        /// The pending result gives an ISnapshotsOpenSnapshotResult.
        /// </summary>
        PendingResult Open(GoogleApiClient client, string fileName, bool createIfNotFound);

        void CommitAndClose(GoogleApiClient client, ISnapshot snapshot, ISnapshotMetadataChange metadataChange);

        void DiscardAndClose(GoogleApiClient client, ISnapshot snapshot);

        void Delete(GoogleApiClient client, ISnapshotMetadata metadata);

        /// <summary>
        /// The pending result gives an ISnapshotsOpenSnapshotResult.
        /// </summary>
        PendingResult ResolveConflict(GoogleApiClient client, string conflictId, ISnapshot snapshot);
    }
}
