using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Xunit;

namespace InfiniteCave.Tests
{
    /// <summary>
    /// Cloud saves through GooglePlayHelper and the Google Play stand-in, in a temporary
    /// snapshot folder. In the "Game" collection, so the settings the sign-in writes are not
    /// written by two tests at once.
    /// </summary>
    [Collection("Game")]
    public class CloudSaveTests : IDisposable
    {
        private readonly string folder;
        private readonly string previousFolder;
        private readonly GooglePlayHelper helper;
        private readonly List<string> errors = new List<string>();
        private readonly List<byte[]> loaded = new List<byte[]>();

        public CloudSaveTests()
        {
            // the stand-in reads the folder at each Open
            folder = Path.Combine(Path.GetTempPath(), "InfiniteCaveSnapshots-" + Guid.NewGuid().ToString("N"));
            previousFolder = Environment.GetEnvironmentVariable("INFINITECAVE_SNAPSHOTS");
            Environment.SetEnvironmentVariable("INFINITECAVE_SNAPSHOTS", folder);

            helper = new GooglePlayHelper(new Activity());
            helper.CloudError += error => errors.Add(error);
            helper.CloudLoadGame += data => loaded.Add(data);
        }

        public void Dispose()
        {
            // signing out also clears the remembered sign-in the connect saved
            helper.SignOut();
            Environment.SetEnvironmentVariable("INFINITECAVE_SNAPSHOTS", previousFolder);
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Sign in, save a game with its description, list it, load its bytes, delete it.
        /// </summary>
        [Fact]
        public void SaveListLoadAndDeleteRoundTrip()
        {
            // signing in downloads the (new, empty) list
            helper.Connect();
            Assert.Equal(CloudState.LOADED, helper.CloudState);
            Assert.Empty(helper.SaveGameDescriptions);

            // save: the list and the game, as the cloud screen does
            byte[] data = { 1, 2, 3, 250 };
            SaveGameDescription description = new SaveGameDescription { FileName = "SaveGame0.json", MaxCharacterDescription = "Knight 3", LowestFloorLevelString = "Floor 2", LowestFloorLevelInt = 2, ElapsedTime = "0:01:30" };
            helper.SaveSaveGameDescriptions(new List<SaveGameDescription> { description });
            helper.SaveGameData("SaveGame0.json", new GoogleSaveGameMetadata { Data = data, Description = "Knight 3 - Floor 2", DurationMillis = 90000, CoverImage = GooglePlayHelper.DataToBitmap(new int[4], 2, 2) });
            Assert.True(File.Exists(Path.Combine(folder, "SaveGame0.json.png")));

            // list, after signing in again
            helper.SignOut();
            Assert.Equal(CloudState.NOT_SIGNED_IN, helper.CloudState);
            helper.Connect();
            SaveGameDescription listed = Assert.Single(helper.SaveGameDescriptions);
            Assert.Equal("SaveGame0.json", listed.FileName);
            Assert.Equal("Knight 3", listed.MaxCharacterDescription);
            Assert.Equal(2, listed.LowestFloorLevelInt);
            Assert.Equal("0:01:30", listed.ElapsedTime);

            // load
            helper.LoadGameData("SaveGame0.json");
            Assert.Equal(data, Assert.Single(loaded));

            // delete, then the list without it
            helper.DeleteSaveGame("SaveGame0.json");
            helper.SaveSaveGameDescriptions(new List<SaveGameDescription>());
            helper.RefreshSaveGameDescriptions();
            Assert.Empty(helper.SaveGameDescriptions);
            Assert.Empty(errors);
        }

        /// <summary>
        /// A descriptions snapshot that cannot be created ends the download in the error state.
        /// </summary>
        [Fact]
        public void ListThatCannotBeCreatedEndsInError()
        {
            // a folder where the list's file would be
            Directory.CreateDirectory(Path.Combine(folder, "SaveGameDescriptions.data"));
            helper.Connect();
            Assert.Equal(CloudState.ERROR, helper.CloudState);
        }

        /// <summary>
        /// Loading a snapshot that is not there gives the helper's not-found error; deleting one
        /// gives none.
        /// </summary>
        [Fact]
        public void MissingSnapshotGivesNotFoundError()
        {
            helper.Connect();

            helper.DeleteSaveGame("SaveGame3.json");
            Assert.Empty(errors);

            helper.LoadGameData("SaveGame3.json");
            Assert.Equal("Could not find game. If this continues delete this save.", Assert.Single(errors));
            Assert.Empty(loaded);
        }
    }
}
