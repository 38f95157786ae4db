// Stand-in for Google Play Games' SnapshotMetadataChange.Builder: collects the description,
// played time and cover image of a commit.
using Android.Graphics;

namespace Android.Gms.Games.Snapshot
{
    /// <summary>
    /// Builds an ISnapshotMetadataChange; values not set stay unchanged on commit.
    /// </summary>
    public class SnapshotMetadataChangeBuilder : Java.Lang.Object
    {
        private readonly SnapshotMetadataChange change = new SnapshotMetadataChange();

        public SnapshotMetadataChangeBuilder SetDescription(string description)
        {
            change.Description = description;
            return this;
        }

        public SnapshotMetadataChangeBuilder SetPlayedTimeMillis(long playedTimeMillis)
        {
            change.PlayedTimeMillis = playedTimeMillis;
            return this;
        }

        public SnapshotMetadataChangeBuilder SetCoverImage(Bitmap coverImage)
        {
            change.CoverImage = coverImage;
            return this;
        }

        public ISnapshotMetadataChange Build()
        {
            return new SnapshotMetadataChange
            {
                Description = change.Description,
                PlayedTimeMillis = change.PlayedTimeMillis,
                CoverImage = change.CoverImage
            };
        }
    }

    /// <summary>
    /// The values a commit writes; null means unchanged.
    /// </summary>
    internal sealed class SnapshotMetadataChange : Java.Lang.Object, ISnapshotMetadataChange
    {
        internal string Description { get; set; }

        internal long? PlayedTimeMillis { get; set; }

        internal Bitmap CoverImage { get; set; }
    }
}
