// Stand-in for Google Play services' Api: names an API a client uses.
namespace Android.Gms.Common.Apis
{
    /// <summary>
    /// An API to add to a client (GamesClass.API).
    /// </summary>
    public class Api : Java.Lang.Object
    {
        internal Api(string name)
        {
            Name = name;
        }

        internal string Name { get; }
    }
}
