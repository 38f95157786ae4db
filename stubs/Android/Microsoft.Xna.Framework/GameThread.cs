// Part of the stand-in for MonoGame's Android layer: what the Android build gave the game through
// its view and its UI thread. The running game gets a View service (as MonoGame Android registers
// its game view) and a component whose Update runs the actions queued for the game's thread
// (RunOnUiThread, dialog buttons, ad and Play Games callbacks).
//
// The game is found through MonoGame's internal static Game.Instance (set by Game's constructor,
// checked on MonoGame.Framework.DesktopGL 3.8.1.303). MonoGame's own queue
// (Microsoft.Xna.Framework.Threading) only takes actions through BlockOnUIThread, which waits for
// them, so the stand-in keeps its own queue.
using System;
using System.Collections.Concurrent;
using System.Reflection;
using Android.Views;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// The queue of actions for the game's thread, and the hook that attaches it to the game.
    /// </summary>
    internal static class GameThread
    {
        private static readonly PropertyInfo gameInstance = typeof(Game).GetProperty("Instance", BindingFlags.Static | BindingFlags.NonPublic);
        private static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
        private static readonly object gate = new object();
        private static volatile Game attachedGame;
        private static volatile int threadId = -1;

        /// <summary>
        /// Called by every View made with a context. The first one made after a game is
        /// constructed (MainActivity's FrameLayout) gives that game a View service, if it has
        /// none, and the component that runs the queue. The calling thread counts as the game's
        /// thread until the component's Update runs.
        /// </summary>
        internal static void AttachToCurrentGame()
        {
            if (gameInstance == null)
            {
                throw new MissingMemberException("Microsoft.Xna.Framework.Game", "Instance");
            }

            Game game = (Game)gameInstance.GetValue(null);
            if (game == null)
            {
                return;
            }

            lock (gate)
            {
                if (game == attachedGame)
                {
                    return;
                }

                attachedGame = game;
                threadId = Environment.CurrentManagedThreadId;
            }

            if (game.Services.GetService(typeof(View)) == null)
            {
                game.Services.AddService(typeof(View), new View());
            }

            game.Components.Add(new QueueRunner(game));
            game.Disposed += Detach;
        }

        /// <summary>
        /// Runs the action now on the game's thread, otherwise queues it (RunOnUiThread).
        /// </summary>
        internal static void RunOrPost(Action action)
        {
            if (threadId == Environment.CurrentManagedThreadId)
            {
                action();
            }
            else
            {
                queue.Enqueue(action);
            }
        }

        /// <summary>
        /// Queues the action for the game's next Update, even on the game's thread.
        /// </summary>
        internal static void Post(Action action)
        {
            queue.Enqueue(action);
        }

        /// <summary>
        /// Queues the action while a game is attached; with no game (a test of the stand-ins
        /// alone) there is no game thread, and it runs at once.
        /// </summary>
        internal static void PostOrRun(Action action)
        {
            if (attachedGame != null)
            {
                queue.Enqueue(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Closes the attached game's window on the game's thread, as finishing the app's only
        /// activity ends the app on Android (Activity.Finish).
        /// </summary>
        internal static void ExitGame()
        {
            Game game = attachedGame;
            if (game != null)
            {
                RunOrPost(game.Exit);
            }
        }

        /// <summary>
        /// Makes the attached game inactive, as MonoGame Android does when its activity pauses,
        /// so the game's Deactivated event and OnDeactivated run. MonoGame keeps that setter
        /// internal (GamePlatform.IsActive, checked on DesktopGL 3.8.1.303).
        /// </summary>
        internal static void DeactivateGame()
        {
            Game game = attachedGame;
            if (game == null)
            {
                return;
            }

            object platform = typeof(Game).GetField("Platform", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game);
            platform.GetType().GetProperty("IsActive").SetValue(platform, false);
        }

        private static void Detach(object sender, EventArgs e)
        {
            lock (gate)
            {
                if (sender == attachedGame)
                {
                    attachedGame = null;
                    threadId = -1;
                }
            }
        }

        /// <summary>
        /// Runs the queued actions in the game's Update. Actions queued while it runs wait for the
        /// next Update.
        /// </summary>
        private sealed class QueueRunner : GameComponent
        {
            public QueueRunner(Game game)
                : base(game)
            {
            }

            public override void Update(GameTime gameTime)
            {
                threadId = Environment.CurrentManagedThreadId;

                int count = queue.Count;
                Action action;
                while (count-- > 0 && queue.TryDequeue(out action))
                {
                    action();
                }
            }
        }
    }
}
