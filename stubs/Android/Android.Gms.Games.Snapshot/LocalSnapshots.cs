// Stand-in for Google Play Games' saved-games service: each snapshot is a set of files in one
// folder that outlives the run. "<name>.data" holds the bytes, "<name>.meta.json" the
// description and played time, "<name>.png" the cover image. The folder is
// $INFINITECAVE_SNAPSHOTS, or InfiniteCave/Snapshots under the user's local application data.
using System;
using System.IO;
using System.Text.Json;
using Android.Gms.Common.Apis;

namespace Android.Gms.Games.Snapshot
{
    /// <summary>
    /// The snapshots client. Results are ready at once; conflicts never happen.
    /// </summary>
    internal sealed class LocalSnapshots : ISnapshots
    {
        internal const string FolderVariable = "INFINITECAVE_SNAPSHOTS";

        /// <summary>
        /// Read at each Open, so a test can point it elsewhere.
        /// </summary>
        internal static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable(FolderVariable);
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "InfiniteCave", "Snapshots");
                }

                return folder;
            }
        }

        public PendingResult Open(GoogleApiClient client, string fileName, bool createIfNotFound)
        {
            return new PendingResult(OpenSnapshot(fileName, createIfNotFound));
        }

        public void CommitAndClose(GoogleApiClient client, ISnapshot snapshot, ISnapshotMetadataChange metadataChange)
        {
            LocalSnapshot local = (LocalSnapshot)snapshot;
            SnapshotMetadataChange change = metadataChange as SnapshotMetadataChange;
            LocalSnapshotMetadata metadata = local.LocalMetadata;

            if (change != null)
            {
                if (change.Description != null)
                {
                    metadata.Description = change.Description;
                }

                if (change.PlayedTimeMillis.HasValue)
                {
                    metadata.PlayedTime = change.PlayedTimeMillis.Value;
                }
            }

            // A failed write is reported and otherwise ignored, as the game ignores the commit's
            // result.
            try
            {
                File.WriteAllBytes(DataPath(metadata.Folder, metadata.UniqueName), local.Contents.ReadFully());
                File.WriteAllText(MetadataPath(metadata.Folder, metadata.UniqueName), JsonSerializer.Serialize(new MetadataFile { Description = metadata.Description, PlayedTime = metadata.PlayedTime }));

                if (change != null && change.CoverImage != null && !change.CoverImage.IsRecycled)
                {
                    Android.Graphics.PngFile.Write(change.CoverImage, CoverPath(metadata.Folder, metadata.UniqueName));
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Console.Error.WriteLine("Snapshot " + metadata.UniqueName + " was not saved: " + e.Message);
            }
        }

        /// <summary>
        /// Closes without writing: the files stay as they were.
        /// </summary>
        public void DiscardAndClose(GoogleApiClient client, ISnapshot snapshot)
        {
        }

        public void Delete(GoogleApiClient client, ISnapshotMetadata metadata)
        {
            LocalSnapshotMetadata local = (LocalSnapshotMetadata)metadata;
            try
            {
                File.Delete(DataPath(local.Folder, local.UniqueName));
                File.Delete(MetadataPath(local.Folder, local.UniqueName));
                File.Delete(CoverPath(local.Folder, local.UniqueName));
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Console.Error.WriteLine("Snapshot " + local.UniqueName + " was not deleted: " + e.Message);
            }
        }

        /// <summary>
        /// Conflicts never happen here; this opens the given snapshot again.
        /// </summary>
        public PendingResult ResolveConflict(GoogleApiClient client, string conflictId, ISnapshot snapshot)
        {
            return new PendingResult(OpenSnapshot(snapshot.Metadata.UniqueName, true));
        }

        /// <summary>
        /// StatusOk with the snapshot; StatusSnapshotNotFound for a missing one without create;
        /// the folder, creation and contents failures for the matching file errors.
        /// </summary>
        private static OpenSnapshotResult OpenSnapshot(string name, bool create)
        {
            string folder = Folder;
            try
            {
                Directory.CreateDirectory(folder);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return new OpenSnapshotResult(GamesStatusCodes.StatusSnapshotFolderUnavailable, null);
            }

            string dataPath = DataPath(folder, name);
            if (!File.Exists(dataPath))
            {
                if (!create)
                {
                    return new OpenSnapshotResult(GamesStatusCodes.StatusSnapshotNotFound, null);
                }

                try
                {
                    File.WriteAllBytes(dataPath, new byte[0]);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    return new OpenSnapshotResult(GamesStatusCodes.StatusSnapshotCreationFailed, null);
                }
            }

            LocalSnapshotMetadata metadata = new LocalSnapshotMetadata(folder, name);
            byte[] contents;
            try
            {
                contents = File.ReadAllBytes(dataPath);

                string metadataPath = MetadataPath(folder, name);
                if (File.Exists(metadataPath))
                {
                    MetadataFile saved = JsonSerializer.Deserialize<MetadataFile>(File.ReadAllText(metadataPath));
                    metadata.Description = saved.Description;
                    metadata.PlayedTime = saved.PlayedTime;
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is JsonException)
            {
                return new OpenSnapshotResult(GamesStatusCodes.StatusSnapshotContentsUnavailable, null);
            }

            return new OpenSnapshotResult(GamesStatusCodes.StatusOk, new LocalSnapshot(metadata, contents));
        }

        private static string DataPath(string folder, string name)
        {
            return Path.Combine(folder, FileName(name) + ".data");
        }

        private static string MetadataPath(string folder, string name)
        {
            return Path.Combine(folder, FileName(name) + ".meta.json");
        }

        private static string CoverPath(string folder, string name)
        {
            return Path.Combine(folder, FileName(name) + ".png");
        }

        /// <summary>
        /// The snapshot name with characters a file name cannot hold replaced by '_'.
        /// </summary>
        private static string FileName(string name)
        {
            char[] chars = name.ToCharArray();
            char[] invalid = Path.GetInvalidFileNameChars();
            for (int i = 0; i < chars.Length; i++)
            {
                if (Array.IndexOf(invalid, chars[i]) >= 0 || chars[i] == '\\')
                {
                    chars[i] = '_';
                }
            }

            return new string(chars);
        }

        /// <summary>
        /// The form of "<name>.meta.json".
        /// </summary>
        private sealed class MetadataFile
        {
            public string Description { get; set; }

            public long PlayedTime { get; set; }
        }
    }

    /// <summary>
    /// An open snapshot: its metadata, and its bytes in memory until commit.
    /// </summary>
    internal sealed class LocalSnapshot : Java.Lang.Object, ISnapshot
    {
        internal LocalSnapshot(LocalSnapshotMetadata metadata, byte[] contents)
        {
            LocalMetadata = metadata;
            Contents = new LocalSnapshotContents(contents);
        }

        public ISnapshotContents SnapshotContents
        {
            get { return Contents; }
        }

        public ISnapshotMetadata Metadata
        {
            get { return LocalMetadata; }
        }

        internal LocalSnapshotMetadata LocalMetadata { get; }

        internal LocalSnapshotContents Contents { get; }
    }

    /// <summary>
    /// The bytes of an open snapshot.
    /// </summary>
    internal sealed class LocalSnapshotContents : Java.Lang.Object, ISnapshotContents
    {
        private byte[] contents;

        internal LocalSnapshotContents(byte[] contents)
        {
            this.contents = contents;
        }

        public byte[] ReadFully()
        {
            return (byte[])contents.Clone();
        }

        public bool WriteBytes(byte[] content)
        {
            contents = (byte[])content.Clone();
            return true;
        }
    }

    /// <summary>
    /// A snapshot's folder, name, description and played time.
    /// </summary>
    internal sealed class LocalSnapshotMetadata : Java.Lang.Object, ISnapshotMetadata
    {
        internal LocalSnapshotMetadata(string folder, string uniqueName)
        {
            Folder = folder;
            UniqueName = uniqueName;
            PlayedTime = -1;
        }

        public string UniqueName { get; }

        public string Description { get; set; }

        internal string Folder { get; }

        public long PlayedTime { get; set; }
    }

    /// <summary>
    /// What Open hands to the result callback.
    /// </summary>
    internal sealed class OpenSnapshotResult : Java.Lang.Object, ISnapshotsOpenSnapshotResult
    {
        internal OpenSnapshotResult(int statusCode, ISnapshot snapshot)
        {
            Status = new Statuses(statusCode);
            Snapshot = snapshot;
        }

        public Statuses Status { get; }

        public ISnapshot Snapshot { get; }

        public string ConflictId
        {
            get { return null; }
        }

        public ISnapshot ConflictingSnapshot
        {
            get { return null; }
        }
    }
}
