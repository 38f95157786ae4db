// Stand-in for Google Play services' Drive: the app-folder scope that snapshots need.
using Android.Gms.Common.Apis;

namespace Android.Gms.Drive
{
    /// <summary>
    /// Drive scopes.
    /// </summary>
    public static class DriveClass
    {
        public static Scope ScopeAppfolder { get; } = new Scope("https://www.googleapis.com/auth/drive.appdata");
    }
}
