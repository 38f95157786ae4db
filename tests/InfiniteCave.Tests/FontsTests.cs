/*
 * Checks Fonts' line breaking: BreakTextIntoLines by a character limit and a line cap, and
 * BreakTextIntoList by a pixel width, which needs a started ScreenTestGame for the font it
 * measures with.
 */
using System.Collections.Generic;
using InfiniteCave;
using Xunit;

namespace InfiniteCave.Tests
{
    /// <summary>
    /// Fonts' line breaking by characters and by pixels.
    /// </summary>
    [Collection("Game")]
    public class FontsTests
    {
        [Fact]
        public void BreakTextIntoLinesWrapsAtWordsWithinTheLimit()
        {
            // With a limit of 10, "the quick" (9 characters) fits but adding " brown" would not;
            // the 5-line cap is never reached.
            Assert.Equal("the quick\nbrown fox\njumps", Fonts.BreakTextIntoLines("the quick brown fox jumps", 10, 5));
        }

        [Fact]
        public void BreakTextIntoLinesKeepsNewlinesAndAtMostMaxLines()
        {
            // The cap of 2 lines keeps the existing newline as the first break and drops "four
            // five".
            Assert.Equal("one\ntwo three", Fonts.BreakTextIntoLines("one\ntwo three four five", 9, 2));
        }

        [Fact]
        public void BreakTextIntoListWrapsEachParagraphToThePixelWidth()
        {
            using (ScreenTestGame game = new ScreenTestGame().Start())
            {
                int width = (int)Fonts.DescriptionFont.MeasureString("alpha beta").X;

                // The width is exactly that of "alpha beta", so those two words fit on one line,
                // and the paragraph holding a single space becomes an empty line.
                List<string> lines = Fonts.BreakTextIntoList("alpha beta gamma\n \nalpha", Fonts.DescriptionFont, width);

                Assert.Equal(new[] { "alpha beta", "gamma", "", "alpha" }, lines);
            }
        }
    }
}
