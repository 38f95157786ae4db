using System;
using Microsoft.Xna.Framework.Content;
using Xunit;

// The game keeps its state in statics (the session, the calculator's random), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace InfiniteCave.Tests
{
    /// <summary>
    /// One real game for the tests that need its GraphicsDevice and content: constructed and run
    /// for one frame, so its Initialize and LoadContent have loaded the game data.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public InfiniteCaveGame Game { get; }

        public ContentManager Content => Game.Content;

        public GameFixture()
        {
            Game = new InfiniteCaveGame();
            Game.RunOneFrame();
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
