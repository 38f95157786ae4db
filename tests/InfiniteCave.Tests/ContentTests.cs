using InfiniteCave.GameData;
using Microsoft.Xna.Framework;
using Xunit;

namespace InfiniteCave.Tests
{
    [Collection("Game")]
    public class ContentTests
    {
        [Fact]
        public void MusicTypeDataLoadsIntoTheGamesType()
        {
            using (Game game = new Game())
            {
                new GraphicsDeviceManager(game);
                game.Content.RootDirectory = "Content";

                MusicTypeList music = game.Content.Load<MusicTypeList>("Audio\\Music\\MusicTypeData");

                Assert.Equal(music.SongNames.Count, music.SongLoops.Count);
                Assert.Contains("LevelUp", music.SongNames);
            }
        }
    }
}
