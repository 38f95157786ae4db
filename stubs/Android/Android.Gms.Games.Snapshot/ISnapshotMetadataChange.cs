// Stand-in for Google Play Games' SnapshotMetadataChange interface: what a commit changes.
namespace Android.Gms.Games.Snapshot
{
    /// <summary>
    /// A change to a snapshot's metadata, made by SnapshotMetadataChangeBuilder.
    /// </summary>
    public interface ISnapshotMetadataChange
    {
    }
}
