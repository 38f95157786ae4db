// Stand-in for Google Play Games' GamesStatusCodes: the status codes a snapshot result carries.
namespace Android.Gms.Games
{
    /// <summary>
    /// Status codes, with Google's values.
    /// </summary>
    public static class GamesStatusCodes
    {
        public const int StatusOk = 0;
        public const int StatusSnapshotNotFound = 4000;
        public const int StatusSnapshotCreationFailed = 4001;
        public const int StatusSnapshotContentsUnavailable = 4002;
        public const int StatusSnapshotConflict = 4004;
        public const int StatusSnapshotFolderUnavailable = 4005;
    }
}
