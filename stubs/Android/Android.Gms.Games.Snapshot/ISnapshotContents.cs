// Stand-in for Google Play Games' SnapshotContents interface: the bytes of an open snapshot.
namespace Android.Gms.Games.Snapshot
{
    /// <summary>
    /// The bytes of an open snapshot; a new snapshot has none (an empty array, never null).
    /// </summary>
    public interface ISnapshotContents
    {
        byte[] ReadFully();

        /// <summary>
        /// Replaces the whole contents.
        /// </summary>
        bool WriteBytes(byte[] content);
    }
}
