// Stand-in for Google Play Games' Snapshot interface: an open snapshot's contents and metadata.
namespace Android.Gms.Games.Snapshot
{
    /// <summary>
    /// An open snapshot.
    /// </summary>
    public interface ISnapshot
    {
        ISnapshotContents SnapshotContents { get; }

        ISnapshotMetadata Metadata { get; }
    }
}
