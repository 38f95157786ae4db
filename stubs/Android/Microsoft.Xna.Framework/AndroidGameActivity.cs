// Stand-in for MonoGame's Android layer, Microsoft.Xna.Framework.AndroidGameActivity: the activity
// a MonoGame game runs in. The newest one is what Game.Activity gives.
namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Base of the game's activity. Constructing one makes it Game.Activity.
    /// </summary>
    public class AndroidGameActivity : Android.App.Activity
    {
        public AndroidGameActivity()
        {
            Current = this;
        }

        internal static AndroidGameActivity Current { get; private set; }

        /// <summary>
        /// As on Android, the game of a paused activity is no longer active: its OnDeactivated
        /// runs (leaving the app, or finishing it).
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            GameThread.DeactivateGame();
        }
    }
}
