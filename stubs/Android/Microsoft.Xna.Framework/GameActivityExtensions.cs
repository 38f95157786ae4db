// Stand-in for MonoGame Android's static Game.Activity, given as a C# 14 static extension
// property since DesktopGL's Game has no such member.
namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Adds Game.Activity.
    /// </summary>
    public static class GameActivityExtensions
    {
        extension(Game)
        {
            /// <summary>
            /// The game's activity (the newest AndroidGameActivity), or null before one exists.
            /// </summary>
            public static AndroidGameActivity Activity
            {
                get { return AndroidGameActivity.Current; }
            }
        }
    }
}
