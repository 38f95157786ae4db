// Stand-in for Google Play services' PendingResult: the result is ready when it is made, and is
// handed to the callback on the game's thread.
namespace Android.Gms.Common.Apis
{
    /// <summary>
    /// The result of a call, delivered through SetResultCallback.
    /// </summary>
    public class PendingResult : Java.Lang.Object
    {
        private readonly Java.Lang.Object result;

        internal PendingResult(Java.Lang.Object result)
        {
            this.result = result;
        }

        /// <summary>
        /// Calls callback.OnResult: later on the game's thread while a game runs, otherwise at
        /// once.
        /// </summary>
        public void SetResultCallback(IResultCallback callback)
        {
            Microsoft.Xna.Framework.GameThread.PostOrRun(delegate
            {
                callback.OnResult(result);
            });
        }
    }
}
