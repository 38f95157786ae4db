/*
 * Puts a small ListScreen subclass on a test game's screen manager, drives it with keys and taps,
 * and reads back what the screen drew, selected and paged. The subclass serves twelve fixed rows
 * and records every DrawEntry call, the last selected entry and the number of right pages. The
 * tests can then check the base class's scrolling, selection and trigger handling without drawing
 * real content.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using InfiniteCave;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace InfiniteCave.Tests
{
    /// <summary>
    /// A list screen scrolls through its rows, selects by keys and by touch, and pages.
    /// </summary>
    [Collection("Game")]
    public class ListScreenTests
    {
        /// <summary>
        /// Twelve rows, a select button and a right trigger; it records what it is asked to do.
        /// </summary>
        private class NumberListScreen : ListScreen<string>
        {
            /// <summary>
            /// Fixed rows "Row 0" to "Row 11", built once for each screen.
            /// </summary>
            private readonly ReadOnlyCollection<string> entries =
                Enumerable.Range(0, 12).Select(i => "Row " + i).ToList().AsReadOnly();

            /// <summary>
            /// Every DrawEntry call is appended here, so a test clears the list just before the
            /// frame it wants to inspect.
            /// </summary>
            public readonly List<string> Drawn = new List<string>();
            public string Selected;
            public int PagedRight;

            public NumberListScreen()
            {
                titleText = "Numbers";
                backButtonText = "Back";
                selectButtonText = "Pick";
                rightTriggerText = "Next";
                drawGold = false;
            }

            public int Selection
            {
                get { return SelectedIndex; }
            }

            /// <summary>
            /// An empty label turns paging off; UpdateTriggerBoxes is called so the trigger's input
            /// box follows the new label.
            /// </summary>
            public void ClearRightTrigger()
            {
                rightTriggerText = string.Empty;
                UpdateTriggerBoxes();
            }

            public override ReadOnlyCollection<string> GetDataList()
            {
                return entries;
            }

            protected override void DrawEntry(string entry, Vector2 position, bool isSelected)
            {
                Drawn.Add(entry);
            }

            protected override void DrawSelectedDescription(string entry)
            {
            }

            protected override void DrawColumnHeaders()
            {
            }

            protected override void SelectTriggered(string entry)
            {
                Selected = entry;
            }

            protected override void PageScreenRight()
            {
                PagedRight++;
            }
        }

        // The first five boxes are the rows; the select button follows the back button.
        private const int SelectBox = 6;

        /// <summary>
        /// Adds the screen and runs one frame so its input boxes exist before a test reads or taps
        /// them.
        /// </summary>
        private static NumberListScreen Show(ScreenTestGame game)
        {
            NumberListScreen list = new NumberListScreen();
            game.ScreenManager.AddScreen(list);
            game.Frame();
            return list;
        }

        [Fact]
        public void TheCursorScrollsPastTheRowsShownAndOkSelects()
        {
            using (ScreenTestGame game = new ScreenTestGame().Start())
            {
                NumberListScreen list = Show(game);

                for (int i = 0; i < 6; i++)
                {
                    // Six presses of Down move the cursor from row 0 to row 6.
                    game.Press(Keys.Down);
                }
                list.Drawn.Clear();
                // Five rows are shown, and the window scrolls to keep the cursor on its last row,
                // so rows 2 to 6 are drawn.
                game.Press(Keys.Enter);

                Assert.Equal("Row 6", list.Selected);
                Assert.Equal(new[] { "Row 2", "Row 3", "Row 4", "Row 5", "Row 6" }, list.Drawn.Take(5));
            }
        }

        [Fact]
        public void TappingARowHighlightsItAndTheSelectButtonChoosesIt()
        {
            using (ScreenTestGame game = new ScreenTestGame().Start())
            {
                NumberListScreen list = Show(game);

                // Tapping a row only moves the highlight; nothing is selected yet.
                game.Tap(list.InputBoxes[2]);
                Assert.Equal(2, list.Selection);
                Assert.Null(list.Selected);

                // The select button picks the highlighted row, which is Row 2.
                game.Tap(list.InputBoxes[SelectBox]);
                Assert.Equal("Row 2", list.Selected);
            }
        }

        [Fact]
        public void PagingRightWorksOnlyWhileTheTriggerHasALabel()
        {
            using (ScreenTestGame game = new ScreenTestGame().Start())
            {
                NumberListScreen list = Show(game);

                game.Press(Keys.E);
                Assert.Equal(1, list.PagedRight);

                list.ClearRightTrigger();
                // It is the same key, but with an empty label PageScreenRight is no longer called,
                // so the count stays at 1.
                game.Press(Keys.E);
                Assert.Equal(1, list.PagedRight);
            }
        }

        [Fact]
        public void BackClosesTheList()
        {
            using (ScreenTestGame game = new ScreenTestGame().Start())
            {
                Show(game);

                // Escape is Back; the list removes itself and no screen is left.
                game.Press(Keys.Escape);

                Assert.Empty(game.ScreenManager.GetScreens());
            }
        }
    }
}
