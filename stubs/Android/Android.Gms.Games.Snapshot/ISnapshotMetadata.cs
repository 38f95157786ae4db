// Stand-in for Google Play Games' SnapshotMetadata interface.
namespace Android.Gms.Games.Snapshot
{
    /// <summary>
    /// What is known about a snapshot besides its bytes.
    /// </summary>
    public interface ISnapshotMetadata
    {
        string UniqueName { get; }

        string Description { get; }

        /// <summary>
        /// Played time in milliseconds, -1 when never set.
        /// </summary>
        long PlayedTime { get; }
    }
}
