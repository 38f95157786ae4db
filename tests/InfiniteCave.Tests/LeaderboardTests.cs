/*
 * Runs the leaderboard and crash-report paths through the game's own client calls against the test
 * game server, then reads back what the server stored or serves. Every post carries a random
 * six-character suffix, so rows from other runs on the same server can be filtered out. Answers
 * arrive asynchronously: WaitFor polls the server's lists, and GetList turns the callback into a
 * task it waits on, each with a ten-second limit. Tests that start a session first detach the
 * static AudioManager by reflection, and every shared static they change is put back in finally.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Text;
using InfiniteCave.GameData;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace InfiniteCave.Tests
{
    /// <summary>
    /// The leaderboard and the crash report through the game's own code, against the stand-in
    /// game server (TestGameServer).
    /// </summary>
    [Collection("Game")]
    public class LeaderboardTests
    {
        /// <summary>
        /// GameFixture supplies the shared Game and its content manager for the "Game" collection.
        /// </summary>
        private readonly GameFixture fixture;

        public LeaderboardTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void PostsReachTheServerAndTheListsRankThemWithTheAskersRowMarked()
        {
            InfiniteCaveGame.LeaderboardEnabled = true;
            // The first six hex digits of a new GUID; rows are matched by this suffix.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            Guid deep = Guid.NewGuid(), asker = Guid.NewGuid(), shallow = Guid.NewGuid();

            // Each post is hashed by the client and checked by the server.
            LeaderboardService.SubmitData(Post(deep, "Deep" + tag, 900, 30), InfiniteCaveGame.Version);
            // Asker ties Deep on floor 900 but has level 20 against 30, and Shallow has the
            // highest level, 40, on a lower floor, so the expected order exercises both sort keys.
            LeaderboardService.SubmitData(Post(asker, "Asker" + tag, 900, 20), InfiniteCaveGame.Version);
            LeaderboardService.SubmitData(Post(shallow, "Shallow" + tag, 899, 40), InfiniteCaveGame.Version);
            // Submission is asynchronous, so the test waits until all three tagged rows are stored
            // before reading the list.
            WaitFor(() => TestGameServer.Service.Leaderboard.Posts.Count(p => p.Name.EndsWith(tag)) == 3);

            // Ranked by floor, then level.
            LeaderboardEntry[] global = GetList(asker, true);
            LeaderboardEntry[] ours = global.Where(e => e.Name.EndsWith(tag)).ToArray();
            Assert.Equal(new[] { "Deep" + tag, "Asker" + tag, "Shallow" + tag }, ours.Select(e => e.Name));
            Assert.True(ours[0].Rank < ours[1].Rank && ours[1].Rank < ours[2].Rank);
            // Only the row whose guid was passed to GetList has User set.
            Assert.Equal(new[] { false, true, false }, ours.Select(e => e.User));
            // The one marked row in the global list is the asker's, at the same rank it holds
            // among the tagged rows.
            Assert.Equal(global.Single(e => e.User).Rank, ours[1].Rank);

            // The local list is around the asker's row.
            LeaderboardEntry own = GetList(asker, false).Single(e => e.User);
            Assert.Equal(("Asker" + tag, 900, 20), (own.Name, own.DeepestFloor, own.HighestLevel));

            // A post whose hash does not match is refused.
            string body = "{\"Hash\":\"" + new string('0', 64) + "\",\"Post\":{\"DeepestFloor\":999,\"Guid\":\"x\",\"Name\":\"Cheat\"}}";
            // Submit is called directly with raw bytes; a null answer means the post was refused.
            Assert.Null(TestGameServer.Service.Leaderboard.Submit(Encoding.UTF8.GetBytes(body)));
        }

        [Fact]
        public void ANewGameIsPostedAndANewNameKeepsTheNameRulesAndReachesTheServer()
        {
            InfiniteCaveGame.LeaderboardEnabled = true;
            string oldName = InfiniteCaveGame.LeaderboardName;
            GameStartDescription start = fixture.Content.Load<GameStartDescription>("MainGameDescription");

            // The session plays no music: MonoGame stops its sound system for the whole process
            // when another test's game is disposed, and a queued song then throws.
            FieldInfo audio = typeof(AudioManager).GetField("audioManager", BindingFlags.NonPublic | BindingFlags.Static);
            // The instance is kept so the finally block can put it back; while the field is null
            // the session starts without music.
            object audioManager = audio.GetValue(null);
            audio.SetValue(null, null);
            try
            {
                // The name the tavern's dialog hands to the game (ShowLeaderboardPopup's callback).
                string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
                InfiniteCaveGame.LeaderboardName = "New" + tag;
                ScreenManager screenManager = fixture.Game.Components.OfType<ScreenManager>().Single();
                // Starting a session posts a NEW_GAME row under the current leaderboard name,
                // which the wait below looks for.
                Session.StartNewSession(start, screenManager, new GameplayScreen(start) { ScreenManager = screenManager });
                WaitFor(() => TestGameServer.Service.Leaderboard.Posts.Any(p => p.Name == "New" + tag && p.GameState == (int)LeaderboardService.GameState.NEW_GAME));

                // At most 16 characters are kept, then only letters, digits, spaces and '-'; each
                // new name is posted.
                string name = "Cave-Crawler " + tag.Substring(0, 2);
                SetLeaderboardName("Sir Bat*Slayer_the-Great!");
                // The first 16 characters are "Sir Bat*Slayer_t", and dropping '*' and '_' leaves
                // "Sir BatSlayert"; the '-' of "the-Great" was already cut off.
                Assert.Equal("Sir BatSlayert", InfiniteCaveGame.LeaderboardName);
                WaitForNamePost("Sir BatSlayert");
                // "Cave-Crawler " plus two tag characters is 15 valid characters, so it is kept
                // unchanged.
                SetLeaderboardName(name);
                Assert.Equal(name, InfiniteCaveGame.LeaderboardName);
                WaitForNamePost(name);

                // An empty name, or one with nothing valid, leaves the name as it is.
                SetLeaderboardName("*!?");
                SetLeaderboardName("");
                // Neither call changed the name, so the last valid one is still in place.
                Assert.Equal(name, InfiniteCaveGame.LeaderboardName);

                // The name is kept in the settings; the player's row carries it.
                InfiniteCaveGame.LoadSettings();
                // Reloading the settings returns the stored name, not only the one in memory.
                Assert.Equal(name, InfiniteCaveGame.LeaderboardName);
                // The session's original guid identifies the player's own row.
                Assert.Equal(name, GetList(Session.singleton.originalGuid, true).Single(e => e.User).Name);
            }
            finally
            {
                // Restores the earlier name through the same setter, so the rules and the post
                // apply to it too.
                SetLeaderboardName(oldName);
                Session.EndSession();
                audio.SetValue(null, audioManager);
            }
        }

        [Fact]
        public void SettingTheLeaderboardOnOrOffSetsIt()
        {
            bool enabled = InfiniteCaveGame.LeaderboardEnabled;
            GameStartDescription start = fixture.Content.Load<GameStartDescription>("MainGameDescription");
            FieldInfo audio = typeof(AudioManager).GetField("audioManager", BindingFlags.NonPublic | BindingFlags.Static);
            object audioManager = audio.GetValue(null);
            audio.SetValue(null, null);
            try
            {
                // In a game, as the tavern sets it.
                ScreenManager screenManager = fixture.Game.Components.OfType<ScreenManager>().Single();
                Session.StartNewSession(start, screenManager, new GameplayScreen(start) { ScreenManager = screenManager });
                // Each value is set twice to show that repeating a call leaves the setting as it
                // is.
                InfiniteCaveGame.SetLeaderboard(true);
                InfiniteCaveGame.SetLeaderboard(true);
                Assert.True(InfiniteCaveGame.LeaderboardEnabled);
                InfiniteCaveGame.SetLeaderboard(false);
                InfiniteCaveGame.SetLeaderboard(false);
                Assert.False(InfiniteCaveGame.LeaderboardEnabled);
            }
            finally
            {
                InfiniteCaveGame.LeaderboardEnabled = enabled;
                Session.EndSession();
                audio.SetValue(null, audioManager);
            }
        }

        [Fact]
        public void ACrashWritesLittleWatsonAndTheNextStartSendsIt()
        {
            string message = "Crash " + Guid.NewGuid();
            // ReportException writes the report to isolated storage; nothing is sent at this
            // point.
            LittleWatson.ReportException(new InvalidOperationException(message), "UnhandledException");
            using (IsolatedStorageFile store = InfiniteCaveGame.GetIsolatedStorage())
            {
                Assert.True(store.FileExists("LittleWatson.txt"));
            }

            // Checking at start sends the stored report to the server's error reports in the
            // background, hence the wait.
            LittleWatson.CheckForPreviousException();
            WaitFor(() => TestGameServer.Service.ErrorReports.Any(r => r.Contains(message)));
            string report = TestGameServer.Service.ErrorReports.First(r => r.Contains(message));
            // The report begins with the version, the source passed to ReportException and the
            // message, each on its own line, and more text follows.
            Assert.StartsWith(InfiniteCaveGame.Version + "\nUnhandledException\n" + message + "\n", report);

            // Sent once: the file is gone.
            using (IsolatedStorageFile store = InfiniteCaveGame.GetIsolatedStorage())
            {
                Assert.False(store.FileExists("LittleWatson.txt"));
            }
        }

        /// <summary>
        /// Calls InfiniteCaveGame's non-public static SetLeaderboardName(string) by reflection, so
        /// the name goes through the same trimming, filtering and posting as in play.
        /// </summary>
        private static void SetLeaderboardName(string name)
        {
            typeof(InfiniteCaveGame).GetMethod("SetLeaderboardName", BindingFlags.NonPublic | BindingFlags.Static, new[] { typeof(string) }).Invoke(null, new object[] { name });
        }

        private static void WaitForNamePost(string name)
        {
            // A SET_NAME post with exactly this name shows that the setter posted it.
            WaitFor(() => TestGameServer.Service.Leaderboard.Posts.Any(p => p.GameState == (int)LeaderboardService.GameState.SET_NAME && p.Name == name));
        }

        /// <summary>
        /// Builds a NEW_FLOOR post whose current and original guid and name are the same, stamped
        /// with the running game's version and OS.
        /// </summary>
        private static LeaderboardService.LeaderboardPost Post(Guid guid, string name, int floor, int level)
        {
            return new LeaderboardService.LeaderboardPost
            {
                Guid = guid.ToString(),
                OriginalGuid = guid.ToString(),
                Name = name,
                OriginalName = name,
                DeepestFloor = floor,
                HighestLevel = level,
                GameState = (int)LeaderboardService.GameState.NEW_FLOOR,
                Version = InfiniteCaveGame.Version,
                OS = InfiniteCaveGame.OS
            };
        }

        private static LeaderboardEntry[] GetList(Guid asker, bool isGlobal)
        {
            // The completion source bridges the callback API: an error string becomes a faulted
            // task, and the entries become its result.
            TaskCompletionSource<LeaderboardEntry[]> answer = new TaskCompletionSource<LeaderboardEntry[]>();
            LeaderboardService.GetLeaderboardAsync((error, entries) =>
            {
                if (error != null)
                {
                    answer.SetException(new Exception(error));
                }
                else
                {
                    answer.SetResult(entries);
                }
            }, asker, isGlobal, InfiniteCaveGame.Version);
            // Fails after ten seconds instead of hanging; Result then returns the entries or
            // throws the wrapped error.
            Assert.True(answer.Task.Wait(TimeSpan.FromSeconds(10)));
            return answer.Task.Result;
        }

        /// <summary>
        /// Polls every 20 ms and fails with "timed out" once ten seconds have passed; it is
        /// internal so other test classes in the assembly can use it.
        /// </summary>
        internal static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(20);
            }
        }
    }
}
