// Stand-in for Google Play services' Scope: names an access scope a client asks for.
namespace Android.Gms.Common.Apis
{
    /// <summary>
    /// An access scope to add to a client (DriveClass.ScopeAppfolder).
    /// </summary>
    public class Scope : Java.Lang.Object
    {
        internal Scope(string name)
        {
            Name = name;
        }

        internal string Name { get; }
    }
}
