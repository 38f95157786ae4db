using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using InfiniteCave.GameData;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace InfiniteCave.Tests
{
    /// <summary>
    /// A session in the real game, started and driven as the main menu and the player drive it:
    /// new game, walking, portals to the cave floors, and the save slots.
    /// </summary>
    [Collection("Game")]
    public class WorldTests : GameSessionTest
    {
        public WorldTests(GameFixture fixture) : base(fixture)
        {
            // no banner stand-in here (there is no activity)
            InfiniteCaveGame.AdEnabled = false;
        }

        #region Driving the game

        /// <summary>
        /// MonoGame's queue of work other threads hand to the game's thread (a floor generated on
        /// its own thread loads its chest textures through it); the game loop runs it each frame.
        /// </summary>
        private static readonly MethodInfo runGameThreadWork =
            typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);

        /// <summary>
        /// Runs frames until the condition holds (floors generate on their own thread).
        /// </summary>
        private void RunUntil(Func<bool> condition)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(stopwatch.Elapsed < TimeSpan.FromSeconds(30), "timed out");
                runGameThreadWork.Invoke(null, null);
                Frame();
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Starts a new game from the main game description, as the main menu does.
        /// </summary>
        private void StartNewGame()
        {
            GameStartDescription start = fixture.Content.Load<GameStartDescription>("MainGameDescription");
            LoadingScreen.Load(screenManager, true, new GameplayScreen(start));
            RunUntil(() => Session.Party != null && screenManager.GetScreens().Any(screen => screen is GameplayScreen));
        }

        /// <summary>
        /// Holds a movement key for a number of frames, through the tile engine.
        /// </summary>
        private void Walk(Keys key, int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                InputManager.Update(new MouseState(), new KeyboardState(key));
                TileEngine.Update(ScreenTestGame.FrameTime);
            }

            // let go: the leader comes to rest on its tile
            InputManager.Update(new MouseState(), new KeyboardState());
            for (int i = 0; i < 20; i++)
            {
                TileEngine.Update(ScreenTestGame.FrameTime);
            }
        }

        /// <summary>
        /// The screen of a type on top of the others of the stack, if any.
        /// </summary>
        private T TopScreenOf<T>() where T : GameScreen
        {
            return screenManager.GetScreens().OfType<T>().LastOrDefault();
        }

        #endregion

        [Fact]
        public void ANewGameHasTheFourPlayersOnTheTown()
        {
            StartNewGame();

            Assert.Equal(new[] { "Warrior", "Mage", "Rogue", "Cleric" }, Session.Party.Players.Select(player => player.AssetName.Substring(player.AssetName.LastIndexOf('\\') + 1)));
            Assert.EndsWith("Town", TileEngine.Map.AssetName);
            Assert.Equal(TileEngine.Map.SpawnMapPosition, TileEngine.PartyLeaderPosition.TilePosition);
        }

        [Fact]
        public void WallsStopThePartyInTheMiddleOfItsTile()
        {
            StartNewGame();

            // from the town's spawn (7, 5) one tile down, where the grass is open to the left as
            // far as the town wall at x = 0
            Walk(Keys.Down, 17);
            Assert.Equal(new Point(7, 6), TileEngine.PartyLeaderPosition.TilePosition);
            Walk(Keys.Left, 150);
            Assert.Equal(new Point(1, 6), TileEngine.PartyLeaderPosition.TilePosition);
            Assert.Equal(Vector2.Zero, TileEngine.PartyLeaderPosition.TileOffset);

            // up the wall's side to the building wall at y = 2
            Walk(Keys.Up, 150);
            Assert.Equal(new Point(1, 3), TileEngine.PartyLeaderPosition.TilePosition);
            Assert.Equal(Vector2.Zero, TileEngine.PartyLeaderPosition.TileOffset);
        }

        [Fact]
        public void ThePortalsLeadDownToFloorTwoAndItIsTheDeepestFloor()
        {
            StartNewGame();

            // down the road onto the cave entrance at (7, 8): the loading box generates floor 1
            Walk(Keys.Down, 50);
            Assert.NotNull(TopScreenOf<LoadingBoxScreen>());
            RunUntil(() => TileEngine.Map.AssetName == "LVL1" && TopScreenOf<LoadingBoxScreen>() == null);

            // the party stands on the entrance; the exit leads to floor 2
            Point exit = TileEngine.Map.PortalEntries.Single(entry => entry.ContentName == "Exit").MapPosition;
            Assert.True(Session.EncounterTile(exit));
            RunUntil(() => TileEngine.Map.AssetName == "LVL2");

            Assert.Equal(2, Session.singleton.deepestFloor);
            Assert.Equal(TileEngine.Map.FindPortal("Entrance").LandingMapPosition, TileEngine.PartyLeaderPosition.TilePosition);

            // the floor's town portal leads back to town, whose portal lists the floors reached
            Point townPortal = TileEngine.Map.PortalEntries.Single(entry => entry.ContentName == "TownPortal").MapPosition;
            Session.EncounterTile(townPortal);
            Assert.EndsWith("Town", TileEngine.Map.AssetName);
            Assert.Equal(2, Session.singleton.deepestPortalFloor);

            Session.EncounterTile(TileEngine.Map.PortalEntries.Single(entry => entry.ContentName == "P2").MapPosition);
            Frame();
            Assert.NotNull(TopScreenOf<PortalScreen>());
        }

        [Fact]
        public void LeavingTheGameAutosavesItAndContinueLoadsTheAutosave()
        {
            StartNewGame();
            Session.Party.PartyGold = 4321;

            // Leaving the app makes MonoGame's platform inactive, which runs OnDeactivated.
            object platform = typeof(Game).GetField("Platform", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(fixture.Game);
            PropertyInfo isActive = platform.GetType().GetProperty("IsActive");
            isActive.SetValue(platform, false);
            isActive.SetValue(platform, true);
            Session.Party.PartyGold = 5;

            // Continue, the main menu's first entry without a running game, loads the autosave.
            Session.EndSession();
            screenManager.AddScreen(new MainMenuScreen());
            Frame();
            Press(Keys.Enter);
            RunUntil(() => Session.Party != null && TopScreenOf<GameplayScreen>() != null);
            Assert.Equal(4321, Session.Party.PartyGold);
        }

        [Fact]
        public void ADamagedAutosaveLeavesTheGameAtTheMainMenuWithAMessage()
        {
            StartNewGame();
            Session.SaveSession(null, autoSave: true);
            Session.EndSession();

            // the autosave is cut short, then Continue
            using (var stream = InfiniteCaveGame.GetIsolatedStorage().OpenFile(Session.AutoSave.FileName, System.IO.FileMode.Open))
            {
                stream.SetLength(stream.Length / 2);
            }
            screenManager.AddScreen(new MainMenuScreen());
            Frame();
            Press(Keys.Enter);
            RunUntil(() => Top is MessageBoxScreen);
            Frame();
            Frame();

            Assert.False(Session.IsActive);
            Assert.Single(screenManager.GetScreens().OfType<MainMenuScreen>());
            Assert.Equal("The saved game could not be loaded.", typeof(MessageBoxScreen).GetField("message", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Top));
        }

        [Fact]
        public void ASlotIsSavedLoadedAndDeletedWithAnEmptiedChestStillGone()
        {
            StartNewGame();

            // the town's chest is emptied, then the game saved into a new slot
            MapEntry<Chest> chest = TileEngine.Map.ChestEntries.Single();
            Session.RemoveChest(chest);
            Session.Party.PartyGold = 1234;
            string[] filesBefore = SaveGameFiles();
            screenManager.AddScreen(new SaveLoadScreen(SaveLoadScreen.SaveLoadScreenMode.Save));
            Frame();
            SelectSlot(Session.MaximumSaveGameDescriptions);
            Press(Keys.Enter);
            string saved = SaveGameFiles().Except(filesBefore).Single();

            // the game changes, then the slot is loaded (confirmed over the running game)
            Session.Party.PartyGold = 5;
            screenManager.AddScreen(new SaveLoadScreen(SaveLoadScreen.SaveLoadScreenMode.Load));
            Frame();
            GameplayScreen before = TopScreenOf<GameplayScreen>();
            SelectSlot(Array.IndexOf(SaveGameFiles(), saved));
            Press(Keys.Enter);
            Press(Keys.Enter);
            RunUntil(() => Session.Party != null && TopScreenOf<GameplayScreen>() != null && TopScreenOf<GameplayScreen>() != before);

            Assert.Equal(1234, Session.Party.PartyGold);
            Assert.Equal(4, Session.Party.Players.Count);
            Assert.Empty(TileEngine.Map.ChestEntries);

            // the slot is deleted (confirmed)
            screenManager.AddScreen(new SaveLoadScreen(SaveLoadScreen.SaveLoadScreenMode.Load));
            Frame();
            SelectSlot(Array.IndexOf(SaveGameFiles(), saved));
            Press(Keys.X);
            Press(Keys.Enter);
            Assert.Equal(filesBefore, SaveGameFiles());
            Assert.False(InfiniteCaveGame.GetIsolatedStorage().FileExists(saved));
        }

        [Fact]
        public void ABannerOnAWindowReportedTallerThanTheViewportTakesItsShareOfTheViewport()
        {
            // a 50 pixel banner on a window reported twice the viewport's height takes 25 pixels
            int height = fixture.Game.GraphicsDevice.Viewport.Height;
            try
            {
                InfiniteCaveGame.SetAdSize(50, height * 2);
                Assert.Equal(25, InfiniteCaveGame.AdSize);
            }
            finally
            {
                InfiniteCaveGame.AdSize = 0;
            }
        }

        /// <summary>
        /// Moves the highlight of the save screen on top to a row (past the last row: the last
        /// one).
        /// </summary>
        private void SelectSlot(int row)
        {
            for (int i = 0; i < Session.MaximumSaveGameDescriptions; i++)
            {
                Press(Keys.Up);
            }
            for (int i = 0; i < row; i++)
            {
                Press(Keys.Down);
            }
        }

        /// <summary>
        /// The file names of the saves on the device, in the save screen's order.
        /// </summary>
        private static string[] SaveGameFiles()
        {
            Session.RefreshSaveGameDescriptions();
            return Session.SaveGameDescriptions.Select(description => description.FileName)
                .OrderBy(name => int.Parse(name.Substring("SaveGame".Length, name.Length - "SaveGame.json".Length)))
                .ToArray();
        }
    }
}
