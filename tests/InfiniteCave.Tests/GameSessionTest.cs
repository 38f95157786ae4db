using System;
using System.Linq;
using InfiniteCave;
using InfiniteCave.GameData;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace InfiniteCave.Tests
{
    /// <summary>
    /// Tests that play a session in the fixture's real game: they start on a clean stack, drive
    /// the screens one 1/60 s frame at a time with the mouse and keys they give, and end the
    /// session and the fight afterwards.
    /// </summary>
    public abstract class GameSessionTest : IDisposable
    {
        protected readonly GameFixture fixture;
        protected readonly ScreenManager screenManager;
        private TimeSpan totalTime;

        protected GameSessionTest(GameFixture fixture)
        {
            this.fixture = fixture;
            screenManager = fixture.Game.Components.OfType<ScreenManager>().Single();
            InputManager.Initialize(screenManager);
            CombatEngine.ClearCombat();
            RemoveScreens();
        }

        public virtual void Dispose()
        {
            CombatEngine.ClearCombat();
            Session.EndSession();
            RemoveScreens();
        }

        private void RemoveScreens()
        {
            foreach (GameScreen screen in screenManager.GetScreens())
            {
                screenManager.RemoveScreen(screen);
            }
        }

        protected GameScreen Top
        {
            get { return screenManager.GetScreens().Last(); }
        }

        /// <summary>
        /// Runs one frame with the given mouse and keys.
        /// </summary>
        protected void Frame(MouseState mouse, params Keys[] keys)
        {
            totalTime += TimeSpan.FromSeconds(1.0 / 60);
            GameTime gameTime = new GameTime(totalTime, TimeSpan.FromSeconds(1.0 / 60));
            InputManager.Update(mouse, new KeyboardState(keys));
            screenManager.Update(gameTime);
            screenManager.Draw(gameTime);
        }

        protected void Frame(params Keys[] keys)
        {
            Frame(new MouseState(), keys);
        }

        /// <summary>
        /// Presses a key for one frame and releases it in the next, a number of times.
        /// </summary>
        protected void Press(Keys key, int times = 1)
        {
            for (int i = 0; i < times; i++)
            {
                Frame(key);
                Frame();
            }
        }

        /// <summary>
        /// Touches a point for one frame and lifts in the next.
        /// </summary>
        protected void Tap(Point point)
        {
            Frame(new MouseState(point.X, point.Y, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
            Frame(new MouseState(point.X, point.Y, 0, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
        }

        /// <summary>
        /// Puts a new game of the main game description on the stack and runs its first frame.
        /// </summary>
        protected void AddNewGame()
        {
            GameStartDescription start = fixture.Content.Load<GameStartDescription>("MainGameDescription");
            screenManager.AddScreen(new GameplayScreen(start));
            Frame();
        }

        /// <summary>
        /// Lets the new game's first quest, which has no requirement, complete: its dialogue and
        /// its rewards are closed with Enter, until the second quest has started.
        /// </summary>
        protected void SettleInTown()
        {
            for (int i = 0; i < 20 && !(Top is GameplayScreen && Session.CurrentQuestIndex == 1 && Session.Quest != null); i++)
            {
                if (Top is GameplayScreen)
                {
                    Frame();
                }
                else
                {
                    Press(Keys.Enter);
                }
            }
            Assert.IsType<GameplayScreen>(Top);
        }
    }
}
