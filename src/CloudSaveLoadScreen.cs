/*
 * Shows the cloud save slots and lets the player save into one, load one or delete one, or sign in
 * to or out of the cloud service. It works through a shared GooglePlayHelper: the constructor
 * copies the helper's current state and slot list and subscribes to its events, and the Exiting
 * handler unsubscribes them. LoadContent lays out the screen relative to the centered background.
 * UpdateInputBoxes then places the touch boxes, and it runs again whenever the helper publishes a
 * new list. HandleInput turns taps and actions into a selected row (currentSlot) and sends select,
 * delete and sign-in through confirmation boxes to the handlers that save on a worker thread, ask
 * the helper for a load, or delete. Results come back as helper events: loaded bytes raise
 * LoadingSaveGame, a finished save raises LoadedSaved, and errors open an error box.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace InfiniteCave
{
    class CloudSaveLoadScreen : GameScreen
    {
        /// <summary>
        /// Top-left of the first row's text. Row i, its highlight and its touch box are all offset
        /// from here by i * (GearInfoFont.LineSpacing + 27) vertically, which keeps drawing and
        /// hit-testing aligned.
        /// </summary>
        Vector2 startingDescriptionTextPosition = new Vector2(184, 133);
        /// <summary>
        /// Decides whether an extra "New Save Slot" row follows the last description, and which
        /// confirmation path Select takes.
        /// </summary>
        SaveLoadScreen.SaveLoadScreenMode mode;
        /// <summary>
        /// Index of the selected row. In Save mode it may equal saveGameDescriptions.Count, which
        /// means the new-slot row rather than an existing save.
        /// </summary>
        int currentSlot;

        /// <summary>
        /// Shared helper whose events are subscribed in the constructor and removed in the Exiting
        /// handler, so a closed screen stops reacting to it.
        /// </summary>
        GooglePlayHelper cloudHelper;

        // textures/positions for ui elements
        Texture2D backgroundTexture;
        Vector2 backgroundPosition;

        Texture2D plankTexture;
        Vector2 plankPosition;

        Texture2D buttonTexture;

        Vector2 backPosition;
        Vector2 deletePosition;
        Vector2 selectPosition;
        Vector2 signInPosition;

        Texture2D lineBorderTexture;
        Vector2 lineBorderPosition;

        Texture2D highlightTexture;
        Texture2D arrowTexture;

        // text positions for ui
        Vector2 titleTextPosition;
        Vector2 backTextPosition;
        Vector2 deleteTextPosition;
        Vector2 selectTextPosition;
        Vector2 signInTextPosition;

        // input boxes
        InputBox deleteBox;
        InputBox selectBox;
        InputBox backBox;
        InputBox signInBox;
        /// <summary>
        /// One box per possible slot, Session.MaximumSaveGameDescriptions in all. Only the boxes
        /// for rows currently shown get bounds in UpdateInputBoxes.
        /// </summary>
        List<InputBox> saveBoxes;

        // cloud saves
        List<SaveGameDescription> saveGameDescriptions;
        /// <summary>
        /// Mirror of the helper's CloudState. It picks the sign-in button label, what that button
        /// does, and the status text.
        /// </summary>
        public CloudState state;

        /// <summary>
        /// The "Loading" box open while a cloud load is pending. The load result and an error both
        /// close and clear it.
        /// </summary>
        MessageBoxScreen loadScreen;
        MessageBoxScreen errorScreen;

        /// <summary>
        /// Raised from SavingComplete, after the save's loading box finishes and this screen has
        /// exited.
        /// </summary>
        public event EventHandler<EventArgs> LoadedSaved;

        public CloudSaveLoadScreen(SaveLoadScreen.SaveLoadScreenMode mode)
        {
            // Holds only until the helper's current state is copied in below.
            state = CloudState.NOT_SIGNED_IN;

            this.mode = mode;
            currentSlot = 0;

            deleteBox = new InputBox();
            selectBox = new InputBox();
            backBox = new InputBox();
            signInBox = new InputBox();

            saveBoxes = new List<InputBox>();

            // All slot boxes are created up front so that box indices match currentSlot for every
            // possible slot, including the new-slot row at index Count.
            for (int i = 0; i < Session.MaximumSaveGameDescriptions; i++)
            {
                saveBoxes.Add(new InputBox());
            }

            AddInputBox(deleteBox);
            AddInputBox(selectBox);
            AddInputBox(backBox);
            AddInputBox(signInBox);
            AddInputBox(saveBoxes);

            cloudHelper = InfiniteCaveActivity.GooglePlayHelper;

            // Starts from whatever the helper already has instead of waiting for its next update
            // event.
            state = cloudHelper.CloudState;
            saveGameDescriptions = cloudHelper.SaveGameDescriptions;

            cloudHelper.CloudStateUpdated += CloudHelper_CloudStateUpdated;
            cloudHelper.SaveGameDescriptionsUpdated += CloudHelper_SaveGameDescriptionsUpdated;
            cloudHelper.CloudError += CloudHelper_CloudError;
            cloudHelper.CloudLoadGame += CloudHelper_CloudLoadGame;
            // The Exiting handler removes all four helper subscriptions. Without it, the helper
            // would keep calling into this screen after it closes.
            this.Exiting += CloudSaveLoadScreen_Exiting;
        }

        private void CloudSaveLoadScreen_Exiting(object sender, EventArgs e)
        {
            cloudHelper.CloudStateUpdated -= CloudHelper_CloudStateUpdated;
            cloudHelper.SaveGameDescriptionsUpdated -= CloudHelper_SaveGameDescriptionsUpdated;
            cloudHelper.CloudError -= CloudHelper_CloudError;
            cloudHelper.CloudLoadGame -= CloudHelper_CloudLoadGame;
        }

        /// <summary>
        /// A pending loading box is closed before the error box opens, so the player is not left on
        /// "Loading" behind the error.
        /// </summary>
        private void CloudHelper_CloudError(string error)
        {
            if (loadScreen != null)
            {
                loadScreen.ExitScreen();
                loadScreen = null;
            }

            errorScreen = new MessageBoxScreen("Error", error, "Okay");
            ScreenManager.AddScreen(errorScreen);
        }

        /// <summary>
        /// Adopts the new list by reference and re-places the slot boxes, since the number of rows
        /// may have changed.
        /// </summary>
        private void CloudHelper_SaveGameDescriptionsUpdated(List<SaveGameDescription> saveGameDescriptions)
        {
            this.saveGameDescriptions = saveGameDescriptions;
            UpdateInputBoxes();
        }

        private void CloudHelper_CloudStateUpdated(CloudState cloudState)
        {
            state = cloudState;
        }

        /// <summary>
        /// Textures load first because every position below depends on their sizes.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;

            backgroundTexture = content.Load<Texture2D>(@"Textures\MainMenu\MainMenu");
            plankTexture = content.Load<Texture2D>(@"Textures\MainMenu\MainMenuPlank03");
            buttonTexture = content.Load<Texture2D>(@"Textures\Buttons\PhoneButton");
            lineBorderTexture = content.Load<Texture2D>(@"Textures\GameScreens\LineBorder");
            highlightTexture = content.Load<Texture2D>(@"Textures\GameScreens\HighlightLarge");
            arrowTexture = content.Load<Texture2D>(@"Textures\GameScreens\SelectionArrow");

            // position
            Rectangle viewportRectangle = InfiniteCaveGame.DISPLAY_RECTANGLE;

            // Integer division centers the background. For example, an 800x480 display and a
            // 640x400 texture put it at (80, 40).
            backgroundPosition = new Vector2((viewportRectangle.Width - backgroundTexture.Width) / 2, (viewportRectangle.Height - backgroundTexture.Height) / 2);
            // The plank is centered horizontally on the background and sits 40 px below its top.
            plankPosition = backgroundPosition + new Vector2((backgroundTexture.Width / 2) - (plankTexture.Width / 2), 40);

            // All buttons share one row 407 px below the background's top. The x offsets put Back,
            // Sign In, Delete and Select from left to right.
            backPosition = backgroundPosition + new Vector2(141, 407);
            selectPosition = backgroundPosition + new Vector2(592, 407);
            deletePosition = backgroundPosition + new Vector2(479, 407);
            signInPosition = backgroundPosition + new Vector2(254, 407);

            lineBorderPosition = backgroundPosition + new Vector2(125, 380);

            // The title is centered on the plank using 1.25 times the text height, which sets it
            // 0.125 of a line above true vertical center.
            titleTextPosition = new Vector2(
                plankPosition.X + ((plankTexture.Width - Fonts.HeaderFont.MeasureString("Cloud Load").X) / 2),
                plankPosition.Y + ((plankTexture.Height - (Fonts.HeaderFont.MeasureString("Cloud Load").Y * 5/4)) / 2));

            // text pos
            backTextPosition = Fonts.GetCenterPositionInButton(Fonts.ButtonNamesFont, "Back", backPosition, buttonTexture.Bounds);
            deleteTextPosition = Fonts.GetCenterPositionInButton(Fonts.ButtonNamesFont, "Delete", deletePosition, buttonTexture.Bounds);
            selectTextPosition = Fonts.GetCenterPositionInButton(Fonts.ButtonNamesFont, "Select", selectPosition, buttonTexture.Bounds);
            signInTextPosition = Fonts.GetCenterPositionInButton(Fonts.ButtonNamesFont, "Select", signInPosition, buttonTexture.Bounds);

            // The boxes need the text and button positions computed above, so they are placed only
            // after those exist.
            UpdateInputBoxes();
            base.LoadContent();
        }

        /// <summary>
        /// Back and sign-in always get bounds: Back from its text, sign-in from the whole button
        /// texture. Delete, Select and the slot rows get bounds only once a list exists.
        /// </summary>
        private void UpdateInputBoxes()
        {
            backBox.SetBounds(Fonts.ButtonNamesFont, "Back", backTextPosition);
            signInBox.SetBounds(buttonTexture, signInPosition);

            if (saveGameDescriptions != null)
            {
                deleteBox.SetBounds(Fonts.ButtonNamesFont, "Delete", deleteTextPosition);
                selectBox.SetBounds(Fonts.ButtonNamesFont, "Select", selectTextPosition);

                for (int i = 0; i < saveGameDescriptions.Count; i++)
                {
                    // gets current text position
                    Vector2 textPos = startingDescriptionTextPosition + new Vector2(0, i * (Fonts.GearInfoFont.LineSpacing + 27));

                    // sets input box location
                    saveBoxes[i].SetBounds(highlightTexture, textPos + new Vector2(-63, -15));
                }

                // In Save mode with a free slot, the box at index Count covers the "New Save Slot"
                // row. For example, 3 saves leave box 3 for it.
                if (mode == SaveLoadScreen.SaveLoadScreenMode.Save && saveGameDescriptions.Count < Session.MaximumSaveGameDescriptions)
                {
                    int count = saveGameDescriptions.Count;
                    Vector2 textPos = startingDescriptionTextPosition + new Vector2(0, count * (Fonts.GearInfoFont.LineSpacing + 27));

                    saveBoxes[count].SetBounds(highlightTexture, textPos + new Vector2(-63, -15));
                }
            }
        }

        /// <summary>
        /// Slot boxes are checked first: the first one triggered (tapped) or held down becomes
        /// currentSlot, and a tap also counts as Select. Hover is only considered if no box was
        /// pressed. After that, exactly one action runs per frame, in priority order: back,
        /// sign-in, select, delete, cursor down, cursor up.
        /// </summary>
        public override void HandleInput()
        {
            bool boxTriggered = false;
            bool triggerSelected = false;

            for (int i = 0; i < saveBoxes.Count; i++)
            {
                InputBox box = saveBoxes[i];

                if (!boxTriggered && box.IsTriggered())
                {
                    triggerSelected = true;
                    boxTriggered = true;
                    currentSlot = i;
                }
                else if (!boxTriggered && box.IsDown())
                {
                    boxTriggered = true;
                    currentSlot = i;
                }
            }

            // A second pass lets hovering move the selection, but only when no slot was pressed
            // this frame.
            if (!boxTriggered)
            {
                for (int i = 0; i < saveBoxes.Count; i++)
                {
                    InputBox box = saveBoxes[i];

                    if (!boxTriggered && box.IsHover())
                    {
                        boxTriggered = true;
                        currentSlot = i;
                    }
                }
            }

            // Back wins over every other input in the same frame.
            if (InputManager.IsActionTriggered(InputManager.Action.Back) || backBox.IsTriggered())
            {
                ExitScreen();
            }
            else if (signInBox.IsTriggered())
            {
                // The button's action follows the state, matching the label Draw shows.
                // NOT_SIGNED_IN and NOT_CONNECTED sign in; DOWNLOADING, LOADED and ERROR sign out.
                // In CONNECTING, a press does nothing.
                if ((state == CloudState.NOT_SIGNED_IN) || (state == CloudState.NOT_CONNECTED))
                {
                    // Connect is passed to the popup as a callback rather than called here.
                    InfiniteCaveActivity.ShowSignInPopup(
                        delegate
                        {
                            cloudHelper.Connect();
                        }
                    );

                }
                else if (state == CloudState.DOWNLOADING || state == CloudState.LOADED || state == CloudState.ERROR)
                {
                    cloudHelper.SignOut();
                }
            }
            else if (triggerSelected || selectBox.IsTriggered() || InputManager.IsActionTriggered(InputManager.Action.Ok))
            {
                if (saveGameDescriptions != null)
                {
                    switch (mode)
                    {
                        case SaveLoadScreen.SaveLoadScreenMode.Save:
                            // Save accepts currentSlot up to Count inclusive. Count is the
                            // new-slot row and saves straight away; lower indices overwrite an
                            // existing save and ask first.
                            if (currentSlot >= 0 && currentSlot <= saveGameDescriptions.Count)
                            {
                                if (currentSlot == saveGameDescriptions.Count)
                                {
                                    ConfirmSaveMessageBoxAccepted(null, EventArgs.Empty);
                                }
                                else
                                {
                                    MessageBoxScreen confirmOverwriteMessageBox = new MessageBoxScreen("Are you sure you want to overwrite this save game?", false);
                                    confirmOverwriteMessageBox.Accepted += ConfirmSaveMessageBoxAccepted;

                                    ScreenManager.AddScreen(confirmOverwriteMessageBox);
                                }
                            }
                            break;
                        case SaveLoadScreen.SaveLoadScreenMode.Load:
                            if (currentSlot >= 0 && currentSlot < saveGameDescriptions.Count && saveGameDescriptions[currentSlot] != null)
                            {
                                // The load asks for confirmation only when a session is already
                                // active; otherwise it starts directly.
                                if (Session.IsActive)
                                {
                                    MessageBoxScreen confirmLoadMessageBox = new MessageBoxScreen("Are you sure you want to load this game?", false);
                                    confirmLoadMessageBox.Accepted += ConfirmLoadMessageBoxAccepted;

                                    ScreenManager.AddScreen(confirmLoadMessageBox);
                                }
                                else
                                {
                                    ConfirmLoadMessageBoxAccepted(null, EventArgs.Empty);
                                }
                            }
                            break;
                    }
                }
            }
            else if (deleteBox.IsTriggered() || InputManager.IsActionTriggered(InputManager.Action.DropUnEquip))
            {
                if (saveGameDescriptions != null)
                {
                    // Delete works only on an existing row and always asks first.
                    if (currentSlot >= 0 && currentSlot < saveGameDescriptions.Count && saveGameDescriptions[currentSlot] != null)
                    {
                        MessageBoxScreen confirmDeleteMessageBox = new MessageBoxScreen("Are you sure you want to delete this save game?", false);
                        confirmDeleteMessageBox.Accepted += ConfirmDeleteMessageBoxAccepted;

                        ScreenManager.AddScreen(confirmDeleteMessageBox);
                    }
                }
            }
            else if (InputManager.IsActionTriggered(InputManager.Action.CursorDown))
            {
                if (saveGameDescriptions != null)
                {
                    // The cursor-down limit is the last existing row in Load mode. In Save mode it
                    // also includes the new-slot row, capped at the slot maximum. With 3 saves and
                    // a maximum of 10, max is 4 and the cursor stops at 3 (the new row). With 10
                    // saves, max stays 10 and it stops at 9.
                    int max = saveGameDescriptions.Count;
                    
                    if (mode == SaveLoadScreen.SaveLoadScreenMode.Save)
                    {
                        max = Math.Min(max + 1, Session.MaximumSaveGameDescriptions);
                    }

                    if (currentSlot < max - 1)
                    {
                        currentSlot++;
                    }
                }
            }
            else if (InputManager.IsActionTriggered(InputManager.Action.CursorUp))
            {
                if (saveGameDescriptions != null)
                {
                    // Cursor up stops at the first row, 0.
                    if(currentSlot >= 1)
                    {
                        currentSlot--;
                    }
                }
            }
        }

        /// <summary>
        /// Reached directly for a new slot or through the overwrite confirmation. The target
        /// description is captured before the worker runs, so the worker finds it by object rather
        /// than by slot number.
        /// </summary>
        void ConfirmSaveMessageBoxAccepted(object sender, EventArgs e)
        {
            if (currentSlot >= 0 && currentSlot <= saveGameDescriptions.Count)
            {
                SaveGameDescription overwriteSaveGameDescription;

                if (currentSlot == saveGameDescriptions.Count)
                {
                    overwriteSaveGameDescription = null;
                }
                else
                {
                    overwriteSaveGameDescription = saveGameDescriptions[currentSlot];
                }

                Session.singleton.saveSlot = currentSlot;

                // The worker picks a file name, serializes the session into memory, updates the
                // list and hands the upload to the UI thread. It is created unstarted and passed
                // to LoadingBoxScreen below.
                Thread thread = new Thread(delegate ()
                    {
                        // gets filename
                        string fileName = string.Empty;
                        int index = -1;

                        if (overwriteSaveGameDescription != null)
                        {
                            // gets current save game index
                            index = saveGameDescriptions.IndexOf(overwriteSaveGameDescription);

                            // get save name based on index
                            if (index != -1)
                            {
                                fileName = overwriteSaveGameDescription.FileName;
                            }
                        }

                        // gets save game filename if we are not overwriting
                        if (fileName == string.Empty)
                        {
                            int saveSlot;
                            // Takes the first unused name in order. For example, with
                            // SaveGame0.json and SaveGame2.json present, it picks SaveGame1.json.
                            // If every name up to the maximum is taken, saveSlot ends at the
                            // maximum, fileName stays empty and the error branch runs.
                            for (saveSlot = 0; saveSlot < Session.MaximumSaveGameDescriptions; saveSlot++)
                            {
                                // make sure filename doesn't match any other file name slot
                                if (!saveGameDescriptions.Exists(delegate(SaveGameDescription saveGameDescription) { return (saveGameDescription.FileName == "SaveGame" + saveSlot + ".json"); }))
                                {
                                    break;
                                }
                            }

                            if (saveSlot != Session.MaximumSaveGameDescriptions)
                            {
                                fileName = "SaveGame" + saveSlot + ".json";
                            }
                        }

                        // makes sure filename is legit
                        if (fileName != string.Empty)
                        {
                            // save game data
                            byte[] saveGameData;
                            SaveGameDescription saveGameDescription = null;

                            // InnerSaveThisSession writes the save into the stream and returns its
                            // description. ToArray copies the bytes out while the stream is still
                            // in scope.
                            using (MemoryStream memoryStream = new MemoryStream())
                            {
                                saveGameDescription = Session.singleton.InnerSaveThisSession(memoryStream, false, fileName);
                                saveGameData = memoryStream.ToArray();
                            }

                            // Save the game data and description to Cloud
                            if (saveGameData.Length > 0 && saveGameDescription != null)
                            {
                                // An overwrite replaces the entry at the same index. A new save is
                                // appended and the list sorted by file name, so SaveGame1.json
                                // comes before SaveGame2.json.
                                if (index != -1)
                                {
                                    saveGameDescriptions[index] = saveGameDescription;
                                }
                                else
                                {
                                    saveGameDescriptions.Add(saveGameDescription);
                                    saveGameDescriptions.Sort(delegate (SaveGameDescription desc1, SaveGameDescription desc2) { return (string.Compare(desc1.FileName, desc2.FileName)); });
                                }
                                
                                // The metadata is built and the helper called on the UI thread.
                                // The duration is converted to milliseconds, so 90 elapsed seconds
                                // become 90000. The cover image is a screenshot taken at that
                                // moment.
                                Game.Activity.RunOnUiThread(delegate
                                {
                                    GoogleSaveGameMetadata metadata = new GoogleSaveGameMetadata();

                                    metadata.Data = saveGameData;
                                    metadata.Description = saveGameDescription.MaxCharacterDescription + " - " + saveGameDescription.LowestFloorLevelString;
                                    metadata.DurationMillis = Session.singleton.elapsedSeconds * 1000;
                                    metadata.CoverImage = InfiniteCaveGame.TakeBitmapScreenshot();

                                    // The updated description list is sent before the game data
                                    // itself.
                                    cloudHelper.SaveSaveGameDescriptions(saveGameDescriptions);
                                    cloudHelper.SaveGameData(fileName, metadata);
                                });
                            }
                            else
                            {
                                // The error box is added on the UI thread, as the screen manager
                                // is not touched from this worker.
                                errorScreen = new MessageBoxScreen("Error", "Error saving game", "Okay");
                                Game.Activity.RunOnUiThread(() => ScreenManager.AddScreen(errorScreen));
                                InfiniteCaveGame.SendErrorEvent("", null);
                            }
                        }
                        else
                        {
                            errorScreen = new MessageBoxScreen("Error", "Error saving game", "Okay");
                            Game.Activity.RunOnUiThread(() => ScreenManager.AddScreen(errorScreen));
                            InfiniteCaveGame.SendErrorEvent("", null);
                        }
                    });

                // The loading box is given the worker thread, and its Finished event leads to
                // SavingComplete.
                LoadingBoxScreen loadingBoxScreen = new LoadingBoxScreen("Saving", "Saving your game...", thread);
                loadingBoxScreen.Finished += SavingComplete;
                ScreenManager.AddScreen(loadingBoxScreen);
            }
        }

        /// <summary>
        /// The screen exits before LoadedSaved is raised, so listeners see it already closing.
        /// </summary>
        void SavingComplete(object sender, EventArgs e)
        {
            ExitScreen();
            if (LoadedSaved != null)
            {
                LoadedSaved(this, new EventArgs());
            }
        }

        /// <summary>
        /// Carries the raw save bytes that the helper returned for the chosen slot.
        /// </summary>
        public event LoadingSaveGameHandler LoadingSaveGame;
        public delegate void LoadingSaveGameHandler(byte[] gameData);

        void ConfirmLoadMessageBoxAccepted(object sender, EventArgs e)
        {
            // Bounds are checked again because the list can change while the confirmation box is
            // open. The load is asynchronous: the result arrives through CloudLoadGame, or failure
            // through CloudError.
            if (saveGameDescriptions != null && currentSlot >= 0 && currentSlot < saveGameDescriptions.Count && saveGameDescriptions[currentSlot] != null)
            {
                loadScreen = new MessageBoxScreen("Loading", "Loading your game...");
                ScreenManager.AddScreen(loadScreen);
                cloudHelper.LoadGameData(saveGameDescriptions[currentSlot].FileName);
            }
        }

        /// <summary>
        /// Closes the pending loading box, exits this screen, then passes the bytes to
        /// LoadingSaveGame subscribers.
        /// </summary>
        void CloudHelper_CloudLoadGame(byte[] gameData)
        {
            if (loadScreen != null)
            {
                loadScreen.ExitScreen();
                loadScreen = null;
            }

            ExitScreen();

            if (LoadingSaveGame != null)
            {
                LoadingSaveGame(gameData);
            }
        }

        void ConfirmDeleteMessageBoxAccepted(object sender, EventArgs e)
        {
            // Checked again after confirmation. The cloud file is deleted, its entry is removed so
            // later rows move up one index, and the shortened list is pushed back to the helper.
            if (saveGameDescriptions != null && currentSlot >= 0 && currentSlot < saveGameDescriptions.Count && saveGameDescriptions[currentSlot] != null)
            {
                // delete save game
                cloudHelper.DeleteSaveGame(saveGameDescriptions[currentSlot].FileName);

                // remove the save game description
                saveGameDescriptions.RemoveAt(currentSlot);
                cloudHelper.SaveSaveGameDescriptions(saveGameDescriptions);
            }
        }

        /// <summary>
        /// Status text replaces the rows in every state except LOADED. The sign-in button is hidden
        /// while CONNECTING.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // drawing stuff
            SpriteBatch spriteBatch = ScreenManager.GetAndBeginSpriteBatchNoScale(SpriteSortMode.Deferred, null);

            spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);
            spriteBatch.Draw(plankTexture, plankPosition, Color.White);
            spriteBatch.Draw(lineBorderTexture, lineBorderPosition, Color.White);

            // back button
            spriteBatch.Draw(buttonTexture, backPosition, Color.White);
            spriteBatch.DrawString(Fonts.ButtonNamesFont, "Back", backTextPosition, Color.White);

            if ((state == CloudState.NOT_SIGNED_IN) || (state == CloudState.NOT_CONNECTED))
            {
                spriteBatch.Draw(buttonTexture, signInPosition, Color.White);
                Fonts.DrawCenteredText(spriteBatch, Fonts.ButtonNamesFont, "Sign In", signInPosition, buttonTexture.Bounds, Color.White, .8f);
            }
            else if (state == CloudState.DOWNLOADING || state == CloudState.LOADED || state == CloudState.ERROR)
            {
                spriteBatch.Draw(buttonTexture, signInPosition, Color.White);
                Fonts.DrawCenteredText(spriteBatch, Fonts.ButtonNamesFont, "Sign Out", signInPosition, buttonTexture.Bounds, Color.White, .8f);
            }

            // draw title
            spriteBatch.DrawString(Fonts.HeaderFont, (mode == SaveLoadScreen.SaveLoadScreenMode.Load) ? "Cloud Load" : "Cloud Save", titleTextPosition, Fonts.TitleColor);

            if (state == CloudState.NOT_SIGNED_IN)
            {
                spriteBatch.DrawString(Fonts.GearInfoFont, "Please sign in.", startingDescriptionTextPosition, Color.Black);
            }
            else if (state == CloudState.NOT_CONNECTED || state == CloudState.ERROR)
            {
                spriteBatch.DrawString(Fonts.GearInfoFont, "Something went wrong, try again later.", startingDescriptionTextPosition, Color.Black);
            }
            else if (state == CloudState.CONNECTING)
            {
                spriteBatch.DrawString(Fonts.GearInfoFont, "Connecting...", startingDescriptionTextPosition, Color.Black);
            }
            else if (state == CloudState.DOWNLOADING)
            {
                spriteBatch.DrawString(Fonts.GearInfoFont, "Downloading cloud saves...", startingDescriptionTextPosition, Color.Black);
            }
            else if (state == CloudState.LOADED)
            {
                if (saveGameDescriptions == null)
                {
                    spriteBatch.DrawString(Fonts.GearInfoFont, "Something went wrong, try again later.", startingDescriptionTextPosition, Color.Black);
                }
                else
                {
                    // Each row uses the same vertical step as UpdateInputBoxes, so what is drawn
                    // lines up with the touch boxes.
                    for (int i = 0; i < saveGameDescriptions.Count; i++)
                    {
                        // gets current text position
                        Vector2 textPos = startingDescriptionTextPosition + new Vector2(0, i * (Fonts.GearInfoFont.LineSpacing + 27));

                        Color color = Color.Black;

                        // Delete and Select are drawn only while an existing row is selected, so
                        // they disappear when currentSlot matches no row.
                        if (i == currentSlot)
                        {
                            color = Fonts.HighlightColor;
                            spriteBatch.Draw(highlightTexture, textPos + new Vector2(-63, -15), Color.White);
                            spriteBatch.Draw(arrowTexture, textPos + new Vector2(-60, -18), Color.White);

                            spriteBatch.Draw(buttonTexture, deletePosition, Color.White);
                            spriteBatch.DrawString(Fonts.ButtonNamesFont, "Delete", deleteTextPosition, Color.White);

                            spriteBatch.Draw(buttonTexture, selectPosition, Color.White);
                            spriteBatch.DrawString(Fonts.ButtonNamesFont, "Select", selectTextPosition, Color.White);
                        }

                        spriteBatch.DrawString(Fonts.GearInfoFont, saveGameDescriptions[i].MaxCharacterDescription, textPos, color);
                        // The floor and time columns use fixed x positions, 406 and 606, not
                        // offsets from the background.
                        textPos.X = 406f;
                        spriteBatch.DrawString(Fonts.GearInfoFont, saveGameDescriptions[i].LowestFloorLevelString, textPos, color);
                        textPos.X = 606f;
                        spriteBatch.DrawString(Fonts.GearInfoFont, saveGameDescriptions[i].ElapsedTime, textPos, color);
                    }

                    // In Save mode with a free slot, a "New Save Slot" row follows the existing
                    // ones, at index Count.
                    if (mode == SaveLoadScreen.SaveLoadScreenMode.Save && saveGameDescriptions.Count < Session.MaximumSaveGameDescriptions)
                    {
                        int count = saveGameDescriptions.Count;
                        Vector2 textPos = startingDescriptionTextPosition + new Vector2(0, count * (Fonts.GearInfoFont.LineSpacing + 27));
                        Color color = Color.Black;

                        // The new-slot row shows Select but not Delete, since there is nothing to
                        // delete.
                        if (currentSlot == saveGameDescriptions.Count) // new file
                        {
                            color = Fonts.HighlightColor;
                            spriteBatch.Draw(highlightTexture, textPos + new Vector2(-63, -15), Color.White);
                            spriteBatch.Draw(arrowTexture, textPos + new Vector2(-55, -15), Color.White);

                            spriteBatch.Draw(buttonTexture, selectPosition, Color.White);
                            spriteBatch.DrawString(Fonts.ButtonNamesFont, "Select", selectTextPosition, Color.White);
                        }

                        spriteBatch.DrawString(Fonts.GearInfoFont, "New Save Slot", textPos, color);
                    }

                    if (saveGameDescriptions == null)
                    {
                        spriteBatch.DrawString(Fonts.GearInfoFont, "No Storage Device Available", startingDescriptionTextPosition, Color.Black);
                    }
                    else if (mode == SaveLoadScreen.SaveLoadScreenMode.Load && saveGameDescriptions.Count <= 0)
                    {
                        spriteBatch.DrawString(Fonts.GearInfoFont, "No Save Games Available", startingDescriptionTextPosition, Color.Black);
                    }
                }
            }
            // Ends the batch that GetAndBeginSpriteBatchNoScale began at the top of Draw.
            spriteBatch.End();
        }
    }

}
