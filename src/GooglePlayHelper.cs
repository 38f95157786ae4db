/*
 * Connects the game to Google Play Games and stores save data in Play snapshots, reporting
 * progress through C# events. Connect builds the GoogleApiClient on first use and starts
 * connecting; the client then calls OnConnected or OnConnectionFailed, and a failure that has a
 * resolution comes back through OnActivityResult. After a connection, RefreshSaveGameDescriptions
 * reads a JSON list of save descriptions held in one snapshot named "SaveGameDescriptions". Game
 * data lives in separate snapshots per file name. Every snapshot request opens the snapshot
 * asynchronously and hands the result to a callback object, which calls back into
 * SaveGameDescriptionsCallback or SaveGameCallback here.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.OS;

using Android.Gms.Common.Apis;
using Android.Gms.Games;

using Android.Gms.Drive;
using Android.Gms.Games.Snapshot;
using Android.Gms.Common;

using InfiniteCave;
using Android.Graphics;
using Newtonsoft.Json;


namespace InfiniteCave
{
    /// <summary>
    /// Passes itself to the client builder as both the connection callback and the failure
    /// listener, so the client's connection events arrive on this object.
    /// </summary>
    public class GooglePlayHelper : Java.Lang.Object, GoogleApiClient.IConnectionCallbacks, GoogleApiClient.IOnConnectionFailedListener
    {
        public event SaveGameDescriptionsUpdatedHandler SaveGameDescriptionsUpdated;

        public delegate void SaveGameDescriptionsUpdatedHandler(List<SaveGameDescription> saveGameDescription);

        public event CloudStateUpdatedHandler CloudStateUpdated;

        public delegate void CloudStateUpdatedHandler(CloudState cloudState);

        public event CloudLoadGameHandler CloudLoadGame;

        public delegate void CloudLoadGameHandler(Byte[] gameData);

        public event CloudErrorHandler CloudError;

        public delegate void CloudErrorHandler(String error);

        private GoogleApiClient client;
        private Activity activity;
        /// <summary>
        /// True while a resolution activity started by OnConnectionFailed is open; it stops a
        /// second failure from launching another one.
        /// </summary>
        private bool resolvingConnection;
        /// <summary>
        /// Request code given to StartResolutionForResult; OnActivityResult acts only on results
        /// that carry it.
        /// </summary>
        private const int RC_RESOLVE = 9001;
        private CloudState cloudState;

        public CloudState CloudState
        {
            get { return cloudState; }
            // Each assignment raises CloudStateUpdated, even when the value is the same as before.
            private set
            {
                cloudState = value;
                if (CloudStateUpdated != null)
                {
                    CloudStateUpdated(cloudState);
                }
            }
        }

        private List<SaveGameDescription> saveGameDescriptions;
        public List<SaveGameDescription> SaveGameDescriptions
        {
            get { return saveGameDescriptions; }
            // Each assignment raises SaveGameDescriptionsUpdated with the new list.
            private set
            {
                saveGameDescriptions = value;
                if (SaveGameDescriptionsUpdated != null)
                {
                    SaveGameDescriptionsUpdated(saveGameDescriptions);
                }
            }
        }

        public GooglePlayHelper(Activity activity)
        {
            this.activity = activity;
        }

        public void Initialize()
        {
            // Connects at startup only if an earlier session reached OnConnected, which stores the
            // flag; SignOut clears it again.
            if (InfiniteCaveGame.AttemptSignIn)
            {
                Connect();
            }
        }

        public void BuildClient()
        {
            // Adds the Games API and the Drive app-folder scope.
            var builder = new GoogleApiClient.Builder(activity, this, this);

            builder.AddApi(GamesClass.API);
            builder.AddScope(DriveClass.ScopeAppfolder);

            // If a player id was stored earlier, the client is tied to that account; after SignOut
            // the id is empty and no account is set.
            if (!string.IsNullOrEmpty(InfiniteCaveGame.PlayerId))
            {
                builder.SetAccountName(InfiniteCaveGame.PlayerId);
            }

            client = builder.Build();
        }

        public void Connect()
        {
            // The client is built lazily, and built again after SignOut has disposed it.
            if (client == null)
            {
                BuildClient();
            }

            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(activity);

            // When Play Services is missing or out of date, the method returns without a state
            // change or an event.
            if (resultCode != ConnectionResult.Success)
            {
                return;
            }

            if (client != null)
            {
                if (!client.IsConnected)
                {
                    // State becomes CONNECTING before the request starts; it is replaced when
                    // OnConnected, OnConnectionFailed or OnConnectionSuspended runs.
                    CloudState = CloudState.CONNECTING;
                    client.Connect();
                }
            }
        }

        public void SignOut()
        {
            // Does nothing unless the client is connected.
            if (client != null && client.IsConnected)
            {
                GamesClass.SignOut(client);
                client.Disconnect();

                // Clears the stored sign-in flag and player id so the next launch does not connect
                // on its own.
                InfiniteCaveGame.SetAttemptSignIn(false);
                InfiniteCaveGame.SetPlayerId(string.Empty);
                CloudState = CloudState.NOT_SIGNED_IN;

                // Disposes the client and drops it, so the next Connect builds a fresh one.
                client.Dispose();
                client = null;

            }
        }

        public void OnConnected(Bundle connectionHint)
        {
            // Called when connectiion to google API is resolved.
            resolvingConnection = false;
            // Marks the sign-in as wanted for later launches, then starts downloading the
            // description list right away.
            InfiniteCaveGame.SetAttemptSignIn(true);
            RefreshSaveGameDescriptions();
        }

        public void RefreshSaveGameDescriptions()
        {
            CloudState = CloudState.DOWNLOADING;

            // Opening with create set to true makes the snapshot on first use; its contents are
            // then empty, which the callback reads as an empty list. The null list tells the
            // callback to read, not write.
            GamesClass.Snapshots.Open(client, "SaveGameDescriptions", true)
                .SetResultCallback(new GooglePlaySaveGameDescriptionsCallback(this, null));
        }

        public void OnConnectionFailed(ConnectionResult result)
        {
            // Called when an error occures, resolvingConnecion is used to avoid starting a second resolution.
            if (resolvingConnection)
            {
                return;
            }

            // The resolution opens a system screen; its outcome reaches OnActivityResult with
            // RC_RESOLVE. The flag stays set until that result or a successful connection clears
            // it.
            if (result.HasResolution)
            {
                resolvingConnection = true;
                result.StartResolutionForResult(activity, RC_RESOLVE);
                return;
            }

            CloudState = CloudState.NOT_CONNECTED;
        }

        /// <summary>
        /// The hosting activity must forward its OnActivityResult here, or a resolution never
        /// completes.
        /// </summary>
        public void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == RC_RESOLVE)
            {
                if (resultCode == Result.Ok)
                {
                    // Retries the connection; resolvingConnection stays set until OnConnected
                    // clears it.
                    Connect();
                    return;
                }
                else
                {
                    resolvingConnection = false;
                    CloudState = CloudState.NOT_CONNECTED;
                }
            }
        }

        public void OnConnectionSuspended(int cause)
        {
            // Only records the drop; nothing here reconnects.
            resolvingConnection = false;
            CloudState = CloudState.NOT_CONNECTED;
        }

        public void SaveSaveGameDescriptions(List<SaveGameDescription> saveGameDescriptions)
        {
            // The same snapshot as RefreshSaveGameDescriptions, but a non-null list makes the
            // callback overwrite it with this list.
            GamesClass.Snapshots.Open(client, "SaveGameDescriptions", true)
                .SetResultCallback(new GooglePlaySaveGameDescriptionsCallback(this, saveGameDescriptions));
        }

        public void SaveGameDescriptionsCallback(Java.Lang.Object result, List<SaveGameDescription> saveGameDescriptions)
        {
            ISnapshotsOpenSnapshotResult openSnapshotResult = null;
            try
            {
                // If the cast throws, the error is reported and the result stays null, so the
                // method does nothing further and CloudState keeps its value.
                openSnapshotResult = result.JavaCast<ISnapshotsOpenSnapshotResult>();
            }
            catch (Exception ex)
            {
                InfiniteCaveGame.SendErrorEvent("googlePlaySaveDescription", ex);
            }

            if (openSnapshotResult != null)
            {
                int statusCode = openSnapshotResult.Status.StatusCode;

                // Successfully opened the snapshop, write to it
                if (statusCode == GamesStatusCodes.StatusOk)
                {
                    ISnapshot snapshot = openSnapshotResult.Snapshot;

                    if (saveGameDescriptions == null)
                    {
                        byte[] rawData = snapshot.SnapshotContents.ReadFully();

                        List<SaveGameDescription> descriptions;

                        // An empty snapshot, as created on first open, becomes an empty list.
                        if (rawData.Length == 0)
                        {
                            descriptions = new List<SaveGameDescription>();
                        }
                        else
                        {
                            try
                            {
                                descriptions = JsonConvert.DeserializeObject<List<SaveGameDescription>>(Encoding.UTF8.GetString(rawData));
                            }
                            catch (Exception ex)
                            {
                                // Unreadable JSON is reported and replaced by an empty list, so
                                // LOADED is still reached.
                                InfiniteCaveGame.SendErrorEvent("googlePlaySaveDescription", ex);
                                descriptions = new List<SaveGameDescription>();
                            }
                        }

                        // The list is assigned before LOADED is raised, so a listener on the state
                        // change already sees the new list.
                        SaveGameDescriptions = descriptions;
                        CloudState = CloudState.LOADED;
                        // Discards rather than commits, because the read path writes nothing.
                        GamesClass.Snapshots.DiscardAndClose(client, snapshot);
                    }
                    else
                    {
                        // Save descriptions
                        snapshot.SnapshotContents.WriteBytes(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(saveGameDescriptions)));

                        ISnapshotMetadataChange metadataChange = new SnapshotMetadataChangeBuilder()
                        .SetDescription("Save file descriptions, should not be deleted or opened")
                        .Build();

                        GamesClass.Snapshots.CommitAndClose(client, snapshot, metadataChange);
                    }
                }
                // If there is a conflict (can be caused by two devices trying to write to same snapshot) resolve it.
                else if (statusCode == GamesStatusCodes.StatusSnapshotConflict)
                {
                    String conflictId = openSnapshotResult.ConflictId;
                    ISnapshot conflictSnapshot = openSnapshotResult.ConflictingSnapshot;

                    // The result of the resolution returns to this same method with the same list,
                    // so a pending write is made again on the resolved snapshot, and a pending
                    // read reads it.
                    GamesClass.Snapshots.ResolveConflict(client, conflictId, conflictSnapshot)
                    .SetResultCallback(new GooglePlaySaveGameDescriptionsCallback(this, saveGameDescriptions));
                }
                else
                {
                    CloudState = CloudState.ERROR;
                    InfiniteCaveGame.SendErrorEvent("googlePlaySaveDescriptionCode:" + statusCode, null);
                }
            }
        }

        public void SaveGameData(string fileName, GoogleSaveGameMetadata data)
        {
            // Create is true, so saving to a new file name creates the snapshot.
            GamesClass.Snapshots.Open(client, fileName, true)
                .SetResultCallback(new GooglePlaySaveGameCallback(this, data, false));
        }

        public void LoadGameData(string fileName)
        {
            // Create is false, so a missing file ends in the StatusSnapshotNotFound branch of
            // SaveGameCallback.
            GamesClass.Snapshots.Open(client, fileName, false)
                .SetResultCallback(new GooglePlaySaveGameCallback(this, null, false));
        }

        /// <summary>
        /// A null saveGame with delete false means load; a non-null saveGame means save; delete
        /// true means delete, whatever saveGame holds.
        /// </summary>
        public void SaveGameCallback(Java.Lang.Object result, GoogleSaveGameMetadata saveGame, bool delete)
        {
            ISnapshotsOpenSnapshotResult openSnapshotResult = null;
            try
            {
                openSnapshotResult = result.JavaCast<ISnapshotsOpenSnapshotResult>();
            }
            catch (Exception ex)
            {
                InfiniteCaveGame.SendErrorEvent("googlePlaySave", ex);
            }

            if (openSnapshotResult != null)
            {
                int statusCode = openSnapshotResult.Status.StatusCode;

                // Successfully opened the snapshop, write to it
                if (statusCode == GamesStatusCodes.StatusOk)
                {
                    ISnapshot snapshot = openSnapshotResult.Snapshot;

                    if (delete)
                    {
                        // Deletes through the metadata, then closes the opened snapshot; raises no
                        // event on success.
                        GamesClass.Snapshots.Delete(client, snapshot.Metadata);
                        GamesClass.Snapshots.DiscardAndClose(client, snapshot);
                        return;
                    }

                    if (saveGame == null)
                    {
                        // Load Data
                        Byte[] data = snapshot.SnapshotContents.ReadFully();
                        GamesClass.Snapshots.DiscardAndClose(client, snapshot);
                        if (CloudLoadGame != null)
                        {
                            CloudLoadGame(data);
                        }
                    }
                    else
                    {
                        // Save Data
                        snapshot.SnapshotContents.WriteBytes(saveGame.Data);

                        ISnapshotMetadataChange metadataChange = new SnapshotMetadataChangeBuilder()
                            .SetPlayedTimeMillis(saveGame.DurationMillis)
                            .SetDescription(saveGame.Description)
                            .SetCoverImage(saveGame.CoverImage)
                            .Build();

                        // Commits the new bytes together with metadata: played time, description
                        // and cover image.
                        GamesClass.Snapshots.CommitAndClose(client, snapshot, metadataChange);

                        // The cover bitmap is recycled and disposed after the commit, so the
                        // caller cannot draw or save the same GoogleSaveGameMetadata image again.
                        saveGame.CoverImage.Recycle();
                        saveGame.CoverImage.Dispose();
                    }
                }
                else if (statusCode == GamesStatusCodes.StatusSnapshotContentsUnavailable || statusCode == GamesStatusCodes.StatusSnapshotFolderUnavailable)
                {
                    if (CloudError != null)
                    {
                        CloudError("Error accessing save game folder.");
                    }

                    InfiniteCaveGame.SendErrorEvent("googlePlaySave:Unavailable", null);
                }
                else if (statusCode == GamesStatusCodes.StatusSnapshotNotFound)
                {
                    // A delete of a snapshot that no longer exists ends here without an error
                    // event.
                    if (!delete)
                    {
                        if (CloudError != null)
                        {
                            CloudError("Could not find game. If this continues delete this save.");
                        }

                        InfiniteCaveGame.SendErrorEvent("googlePlaySave:SnapshotNotFound", null);
                    }
                }
                else if (statusCode == GamesStatusCodes.StatusSnapshotCreationFailed)
                {
                    if (CloudError != null)
                    {
                        CloudError("Could not save game. Try again later.");
                    }

                    InfiniteCaveGame.SendErrorEvent("googlePlaySave:SnapshotNotFound", null);
                }
                else if (statusCode == GamesStatusCodes.StatusSnapshotConflict)
                {
                    String conflictId = openSnapshotResult.ConflictId;
                    ISnapshot conflictSnapshot = openSnapshotResult.ConflictingSnapshot;

                    // Re-enters this method with the same saveGame and delete flag, so the save,
                    // load or delete is carried out on the resolved snapshot.
                    GamesClass.Snapshots.ResolveConflict(client, conflictId, conflictSnapshot)
                        .SetResultCallback(new GooglePlaySaveGameCallback(this, saveGame, delete));
                }
                else
                {
                    if (CloudError != null)
                    {
                        CloudError("Unknown error.");
                    }

                    InfiniteCaveGame.SendErrorEvent("googlePlaySave:UnknownError" + statusCode, null);
                }

            }

        }

        internal void DeleteSaveGame(string fileName)
        {
            // Opened without create, so an unknown file name produces no new snapshot before the
            // delete.
            GamesClass.Snapshots.Open(client, fileName, false)
                .SetResultCallback(new GooglePlaySaveGameCallback(this, null, true));
        }

        /// <summary>
        /// Rewrites the caller's array in place, then copies it into a new ARGB_8888 bitmap; data
        /// must hold at least width times height values.
        /// </summary>
        public static Bitmap DataToBitmap(int[] data, int width, int height)
        {
            // Fix colors, google play store uses ABGR and android uses ARGB
            for (int i = 0; i < data.Length; i++)
            {
                uint c = (uint)data[i];
                // Keeps alpha and green and swaps the red and blue bytes: 0xFF112233 keeps
                // 0xFF002200, gains 0x11 from the shift right by 16 and 0x330000 from the shift
                // left by 16, giving 0xFF332211.
                data[i] = (int)(c & 0xff00ff00 | (c & 0x00ff0000) >> 16 | (c & 0x000000ff) << 16);
            }

            Bitmap coverImage = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            coverImage.SetPixels(data, 0, width, 0, 0, width, height);
            return coverImage;
        }
    }
}
