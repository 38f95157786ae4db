/*
 * Opens the main menu on a test game and chooses entries with the cursor keys, by pressing and
 * releasing on an entry's input box, and by tapping the scroll arrow. It also checks that a saved
 * volume is applied when AudioManager starts. An entry's index depends on how many game entries
 * come before it, and that number changes with whether a session is active or an autosave exists.
 * The tests therefore compute indices from that state instead of fixing them.
 */
using System.Reflection;
using InfiniteCave;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace InfiniteCave.Tests
{
    /// <summary>
    /// Main menu entries chosen by the keys and by touch.
    /// </summary>
    [Collection("Game")]
    public class MainMenuScreenTests
    {
        private readonly GameFixture fixture;

        public MainMenuScreenTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        // Entry order: the game's entries (Back to Game or Continue, New Game, Save Game, Load
        // Game), then Audio, Help, Credits, Website, Controls, Gear Filter, (Remove Ads), Exit.
        private static int GameEntries
        {
            // 4 while a session is running, otherwise 3 when an autosave exists, otherwise 2.
            get { return Session.IsActive ? 4 : Session.AutoSave != null ? 3 : 2; }
        }

        private static int HelpEntry
        {
            // Audio sits at index GameEntries, so Help is the next entry.
            get { return GameEntries + 1; }
        }

        [Fact]
        public void TheCursorKeysMoveTheHighlightAndOkChoosesTheEntry()
        {
            using (ScreenTestGame game = new ScreenTestGame().Start())
            {
                game.ScreenManager.AddScreen(new MainMenuScreen());
                game.Frame();

                for (int i = 0; i < GameEntries; i++)
                {
                    game.Press(Keys.Down);
                }
                // From Audio, two presses of Down reach Credits, Up goes back to Help and Down
                // returns to Credits; with no session and no autosave that is indices 2, 4, 3, 4.
                game.Press(Keys.Down);
                game.Press(Keys.Down);
                game.Press(Keys.Up);
                game.Press(Keys.Down);
                game.Press(Keys.Enter);

                Assert.IsType<CreditsScreen>(game.TopScreen);
            }
        }

        [Fact]
        public void PressingAnEntryHighlightsItAndReleasingChoosesIt()
        {
            using (ScreenTestGame game = new ScreenTestGame().Start())
            {
                MainMenuScreen menu = new MainMenuScreen();
                game.ScreenManager.AddScreen(menu);
                game.Frame();

                InputBox help = menu.InputBoxes[HelpEntry];
                // A press only highlights the entry; the menu stays on top until the release.
                game.Frame(game.MouseAt(help.bounds.Center, true));
                Assert.Same(menu, game.TopScreen);

                game.Frame(game.MouseAt(help.bounds.Center, false));
                Assert.IsType<HelpScreen>(game.TopScreen);

                // Back on the help page returns to the menu.
                game.Frame();
                game.Press(Keys.Escape);
                Assert.Same(menu, game.TopScreen);
            }
        }

        [Fact]
        public void TheVolumeSavedByTheAudioScreenIsPlayedAtTheNextStart()
        {
            FieldInfo field = typeof(AudioManager).GetField("audioManager", BindingFlags.NonPublic | BindingFlags.Static);
            object audioManager = field.GetValue(null);
            int volume = AudioManager.Volume;
            try
            {
                // The audio screen's arrows set and save the volume; the next start reads it.
                AudioManager.Volume = 8;
                // Initialize reads the saved volume and applies it: 8 gives 0.32 for music and
                // 0.72 for sound effects.
                AudioManager.Initialize(fixture.Game);

                Assert.Equal(8, AudioManager.Volume);
                Assert.Equal(8 * 0.04f, MediaPlayer.Volume, 3);
                Assert.Equal(8 * 0.09f, SoundEffect.MasterVolume, 3);
            }
            finally
            {
                // Initialize registered a new AudioManager component, so that component is removed
                // and the original static instance is put back.
                fixture.Game.Components.Remove((AudioManager)field.GetValue(null));
                field.SetValue(null, audioManager);
                AudioManager.Volume = volume;
            }
        }

        [Fact]
        public void EntriesBelowTheViewAreReachedByScrolling()
        {
            using (ScreenTestGame game = new ScreenTestGame().Start())
            {
                MainMenuScreen menu = new MainMenuScreen();
                game.ScreenManager.AddScreen(menu);
                game.Frame();
                // Three boxes follow the last entry, and the scroll-down arrow is the final one.
                int last = menu.InputBoxes.Count - 4;
                Assert.True(menu.InputBoxes[last].bounds.Bottom < 0);

                // The scroll-down arrow is the last box.
                InputBox scrollDown = menu.InputBoxes[menu.InputBoxes.Count - 1];
                // One tap for each entry past the first six; with 15 boxes, last is 11 and six
                // taps are made.
                for (int i = 0; i < last + 1 - 6; i++)
                {
                    game.Tap(scrollDown);
                }

                // After scrolling, the last entry's top is above zero and the first entry's bottom
                // has dropped below zero.
                Assert.True(menu.InputBoxes[last].bounds.Top > 0);
                Assert.True(menu.InputBoxes[0].bounds.Bottom < 0);
            }
        }
    }
}
