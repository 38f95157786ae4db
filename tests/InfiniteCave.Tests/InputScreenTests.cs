/*
 * Drives the static InputScreen directly with a held flag, a position and a flag that is true on
 * the first frame of a press, and follows an InputBox through its conditions. A press that starts
 * on a box gives DOWN while held, TRIGGERED on the release frame and NONE after. A press that
 * starts elsewhere and moves onto a box gives HOVER, and its release gives OFF. A box also answers
 * to a margin around it, so a touch beside it still counts.
 */
using InfiniteCave;
using Microsoft.Xna.Framework;
using Xunit;

namespace InfiniteCave.Tests
{
    [Collection("Game")]
    public class InputScreenTests
    {
        private readonly InputBox box = new InputBox(new Rectangle(100, 100, 100, 40));

        /// <summary>
        /// xUnit builds a fresh instance for each test, so this resets the shared static screen and
        /// registers one box before every test.
        /// </summary>
        public InputScreenTests()
        {
            InputScreen.Initialize();
            InputScreen.Add(box);
        }

        [Theory]
        [InlineData(150, 120)] // inside the box
        [InlineData(85, 120)]  // in the wider bounds, beside it
        [InlineData(150, 90)]  // only in the larger bounds, above it
        public void PressAndReleaseTriggersInEveryTier(int x, int y)
        {
            InputScreen.Update(true, x, y, true);
            Assert.Equal(InputBox.TouchCondition.DOWN, box.condition);

            InputScreen.Update(true, x, y, false);
            Assert.Equal(InputBox.TouchCondition.DOWN, box.condition);

            InputScreen.Update(false, x, y, false);
            Assert.Equal(InputBox.TouchCondition.TRIGGERED, box.condition);

            InputScreen.Update(false, x, y, false);
            Assert.Equal(InputBox.TouchCondition.NONE, box.condition);
        }

        [Fact]
        public void DraggingOntoABoxHoversAndReleasingTurnsItOff()
        {
            // The press starts at (10, 10), far from the box, so reaching the box later is a drag,
            // not a press.
            InputScreen.Update(true, 10, 10, true);
            Assert.Equal(InputBox.TouchCondition.NONE, box.condition);

            InputScreen.Update(true, 150, 120, false);
            Assert.Equal(InputBox.TouchCondition.HOVER, box.condition);

            InputScreen.Update(false, 150, 120, false);
            Assert.Equal(InputBox.TouchCondition.OFF, box.condition);
        }

        [Fact]
        public void DraggingAwayClearsAPressedBox()
        {
            InputScreen.Update(true, 150, 120, true);
            // Moving to (400, 400) while held leaves every margin of the box, so the release that
            // follows triggers nothing.
            InputScreen.Update(true, 400, 400, false);
            Assert.Equal(InputBox.TouchCondition.NONE, box.condition);

            InputScreen.Update(false, 400, 400, false);
            Assert.Equal(InputBox.TouchCondition.NONE, box.condition);
        }

        [Fact]
        public void AnInnerHitLeavesNeighboursInTheirWiderBoundsAlone()
        {
            // The neighbour's left edge at 215 is 15 pixels past the box's right edge at 200, so
            // the gap is 5 pixels from the box and 10 from the neighbour.
            InputBox neighbour = new InputBox(new Rectangle(215, 100, 100, 40));
            InputScreen.Add(neighbour);

            // (205, 120) is in box's wider bounds and neighbour's wider bounds, inside neither.
            InputScreen.Update(true, 205, 120, true);
            Assert.Equal(InputBox.TouchCondition.DOWN, box.condition);
            Assert.Equal(InputBox.TouchCondition.DOWN, neighbour.condition);

            // Inside neighbour only: the box outside its inner bounds is cleared.
            InputScreen.Update(true, 250, 120, false);
            Assert.Equal(InputBox.TouchCondition.NONE, box.condition);
            Assert.Equal(InputBox.TouchCondition.DOWN, neighbour.condition);
        }
    }
}
