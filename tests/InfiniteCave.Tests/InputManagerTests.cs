/*
 * Drives the static InputManager one frame at a time with hand-built mouse and keyboard states and
 * checks what it reports: a mouse position mapped from window pixels into game coordinates, the
 * touch condition of a registered InputBox, and key actions that fire on the first frame of a
 * press only. Each test builds a throwaway Game and calls InputManager.Initialize before any
 * Update, because the mapping reads the ScreenManager handed to it.
 */
using InfiniteCave;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace InfiniteCave.Tests
{
    /// <summary>
    /// The mouse is the touch, mapped back through the letterbox; the keys are the actions.
    /// </summary>
    [Collection("Game")]
    public class InputManagerTests
    {
        /// <summary>
        /// Only the left button varies between pressed and released; the wheel and the other
        /// buttons stay at rest.
        /// </summary>
        private static MouseState Mouse(int x, int y, bool pressed)
        {
            return new MouseState(x, y, 0, pressed ? ButtonState.Pressed : ButtonState.Released,
                ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
        }

        [Fact]
        public void APressAndReleaseTriggersABoxAndTheTouchStaysValidOnTheReleaseFrame()
        {
            using (Game game = new Game())
            {
                // The 800x480 screen drawn at half size, 100 pixels in and 50 down.
                ScreenManager screenManager = new ScreenManager(game) { xDiff = 100, yDiff = 50, width = 400, height = 240 };
                InputManager.Initialize(screenManager);
                InputBox box = new InputBox(new Rectangle(380, 220, 40, 40));
                InputScreen.Add(box);

                // The window point (300, 170) maps to (400, 240), in line with (300 - 100) * 800 /
                // 400 and (170 - 50) * 480 / 240, which lies inside the box's 380..420 by
                // 220..260.
                InputManager.Update(Mouse(300, 170, true), new KeyboardState());
                Assert.Equal(InputBox.TouchCondition.DOWN, box.condition);
                Assert.Equal(new Vector2(400, 240), InputManager.CurrentTouch);
                Assert.False(InputManager.IsTouchTriggered());

                // On the release frame the box turns TRIGGERED and the touch point is still
                // reported, so a screen can act on where the release happened.
                InputManager.Update(Mouse(300, 170, false), new KeyboardState());
                Assert.Equal(InputBox.TouchCondition.TRIGGERED, box.condition);
                Assert.Equal(new Vector2(400, 240), InputManager.CurrentTouch);
                Assert.True(InputManager.IsTouchTriggered());

                // One frame after the release the box is back to NONE and the touch X is -1, the
                // no-touch value.
                InputManager.Update(Mouse(300, 170, false), new KeyboardState());
                Assert.Equal(InputBox.TouchCondition.NONE, box.condition);
                Assert.Equal(-1, InputManager.CurrentTouch.X);
                Assert.False(InputManager.IsTouchTriggered());
            }
        }

        [Theory]
        [InlineData(Keys.Enter, InputManager.Action.Ok)]
        [InlineData(Keys.Escape, InputManager.Action.Back)]
        [InlineData(Keys.M, InputManager.Action.MainMenu)]
        [InlineData(Keys.Down, InputManager.Action.CursorDown)]
        [InlineData(Keys.E, InputManager.Action.PageRight)]
        [InlineData(Keys.A, InputManager.Action.MoveCharacterLeft)]
        public void AKeyTriggersItsActionOnlyOnTheFrameItIsPressed(Keys key, InputManager.Action action)
        {
            using (Game game = new Game())
            {
                InputManager.Initialize(new ScreenManager(game) { width = InfiniteCaveGame.DISPLAY_WIDTH, height = InfiniteCaveGame.DISPLAY_HEIGHT });

                // The same key is still held on the second frame, so only the first Update sees it
                // go down.
                InputManager.Update(new MouseState(), new KeyboardState(key));
                Assert.True(InputManager.IsActionTriggered(action));

                InputManager.Update(new MouseState(), new KeyboardState(key));
                Assert.False(InputManager.IsActionTriggered(action));
            }
        }

        [Fact]
        public void MainMenuAndBackAreDifferentKeys()
        {
            using (Game game = new Game())
            {
                InputManager.Initialize(new ScreenManager(game) { width = InfiniteCaveGame.DISPLAY_WIDTH, height = InfiniteCaveGame.DISPLAY_HEIGHT });

                // Escape is Back, as the theory above shows; MainMenu must not share that key.
                InputManager.Update(new MouseState(), new KeyboardState(Keys.Escape));

                Assert.False(InputManager.IsActionTriggered(InputManager.Action.MainMenu));
            }
        }
    }
}
