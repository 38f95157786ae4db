// Stand-in for Google Play Games' Snapshots.OpenSnapshotResult interface.
using Android.Gms.Common.Apis;

namespace Android.Gms.Games.Snapshot
{
    /// <summary>
    /// The result of Open or ResolveConflict. Snapshot is set when the status is StatusOk.
    /// </summary>
    public interface ISnapshotsOpenSnapshotResult
    {
        Statuses Status { get; }

        ISnapshot Snapshot { get; }

        string ConflictId { get; }

        ISnapshot ConflictingSnapshot { get; }
    }
}
