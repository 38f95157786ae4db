using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Lists the local save slots to save into or load from: up to
    /// Session.MaximumSaveGameDescriptions saves, and in Save mode a "New Save Slot" row while
    /// there is room. Saving over a save, loading over a running game and deleting ask first.
    /// Laid out like the cloud saves screen, which shares the mode.
    /// </summary>
    class SaveLoadScreen : GameScreen
    {
        /// <summary>
        /// Whether the screen saves into a slot or loads from one.
        /// </summary>
        public enum SaveLoadScreenMode
        {
            Save,
            Load
        }

        #region Fields

        private SaveLoadScreenMode mode;

        /// <summary>
        /// The highlighted row; in Save mode the row after the saves is the new slot.
        /// </summary>
        private int currentSlot;

        /// <summary>
        /// The saves, in slot order (by the number in their file names).
        /// </summary>
        private List<SaveGameDescription> saveGameDescriptions;

        // textures and positions
        private Texture2D backgroundTexture;
        private Vector2 backgroundPosition;
        private Texture2D plankTexture;
        private Vector2 plankPosition;
        private Texture2D buttonTexture;
        private Texture2D lineBorderTexture;
        private Vector2 lineBorderPosition;
        private Texture2D highlightTexture;
        private Texture2D arrowTexture;

        private Vector2 titleTextPosition;
        private Vector2 backPosition;
        private Vector2 deletePosition;
        private Vector2 selectPosition;

        // [cloud] puts its "Cloud" button in the free place left of Delete, at
        // backgroundPosition + (254, 407) (where the cloud screen has its sign-in button), and
        // opens CloudSaveLoadScreen(mode) from it; a cloud save's bytes load through
        // new GameplayScreen(byte[]).

        /// <summary>
        /// Where the first row's text starts, and the columns of the floor and the time played.
        /// </summary>
        private readonly Vector2 startingDescriptionTextPosition = new Vector2(184, 133);
        private const float floorColumnX = 406f;
        private const float timeColumnX = 606f;

        // input boxes
        private InputBox backBox;
        private InputBox deleteBox;
        private InputBox selectBox;
        private List<InputBox> slotBoxes;

        #endregion

        #region Initialization

        /// <summary>
        /// Creates the screen in a mode, reading the saves on the device.
        /// </summary>
        public SaveLoadScreen(SaveLoadScreenMode mode)
        {
            this.mode = mode;

            backBox = new InputBox();
            deleteBox = new InputBox();
            selectBox = new InputBox();
            slotBoxes = new List<InputBox>();
            for (int i = 0; i < Session.MaximumSaveGameDescriptions; i++)
            {
                slotBoxes.Add(new InputBox());
            }

            AddInputBox(backBox);
            AddInputBox(deleteBox);
            AddInputBox(selectBox);
            AddInputBox(slotBoxes);

            RefreshSaveGameDescriptions();
        }

        /// <summary>
        /// Reads the saves again and keeps the highlight on a row that exists.
        /// </summary>
        private void RefreshSaveGameDescriptions()
        {
            Session.RefreshSaveGameDescriptions();
            saveGameDescriptions = new List<SaveGameDescription>(Session.SaveGameDescriptions);
            saveGameDescriptions.Sort((a, b) => GetSlotNumber(a).CompareTo(GetSlotNumber(b)));

            currentSlot = Math.Max(0, Math.Min(currentSlot, RowCount - 1));
        }

        /// <summary>
        /// The number in a save's file name ("SaveGame3.json" is 3).
        /// </summary>
        private static int GetSlotNumber(SaveGameDescription description)
        {
            int number;
            int.TryParse(Path.GetFileNameWithoutExtension(description.FileName).Substring("SaveGame".Length), out number);
            return number;
        }

        /// <summary>
        /// Whether Save mode shows the new slot row: while there is room for another save.
        /// </summary>
        private bool HasNewSlotRow
        {
            get { return mode == SaveLoadScreenMode.Save && saveGameDescriptions.Count < Session.MaximumSaveGameDescriptions; }
        }

        /// <summary>
        /// The rows shown: the saves, and the new slot.
        /// </summary>
        private int RowCount
        {
            get { return saveGameDescriptions.Count + (HasNewSlotRow ? 1 : 0); }
        }

        /// <summary>
        /// Whether the highlighted row is a save (and not the new slot).
        /// </summary>
        private bool IsSaveSelected
        {
            get { return currentSlot >= 0 && currentSlot < saveGameDescriptions.Count; }
        }

        #endregion

        #region GameScreen Overrides

        /// <summary>
        /// Loads the save list textures and lays out the slots.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            backgroundTexture = content.Load<Texture2D>("Textures\\MainMenu\\MainMenu");
            plankTexture = content.Load<Texture2D>("Textures\\MainMenu\\MainMenuPlank03");
            buttonTexture = content.Load<Texture2D>("Textures\\Buttons\\PhoneButton");
            lineBorderTexture = content.Load<Texture2D>("Textures\\GameScreens\\LineBorder");
            highlightTexture = content.Load<Texture2D>("Textures\\GameScreens\\HighlightLarge");
            arrowTexture = content.Load<Texture2D>("Textures\\GameScreens\\SelectionArrow");

            // positions, from the background as on the cloud screen
            Rectangle display = InfiniteCaveGame.DISPLAY_RECTANGLE;
            backgroundPosition = new Vector2((display.Width - backgroundTexture.Width) / 2, (display.Height - backgroundTexture.Height) / 2);
            plankPosition = backgroundPosition + new Vector2((backgroundTexture.Width - plankTexture.Width) / 2, 40);
            lineBorderPosition = backgroundPosition + new Vector2((backgroundTexture.Width - lineBorderTexture.Width) / 2, 380);
            backPosition = backgroundPosition + new Vector2(141, 407);
            deletePosition = backgroundPosition + new Vector2(479, 407);
            selectPosition = backgroundPosition + new Vector2(592, 407);

            Vector2 titleSize = Fonts.HeaderFont.MeasureString(TitleText);
            titleTextPosition = plankPosition + new Vector2(
                (float)Math.Floor((plankTexture.Width - titleSize.X) / 2), (float)Math.Floor((plankTexture.Height - titleSize.Y) / 2));

            UpdateInputBoxes();

            base.LoadContent();
        }

        /// <summary>
        /// Places the buttons' boxes and one box per row; boxes of rows not shown go off the
        /// screen.
        /// </summary>
        private void UpdateInputBoxes()
        {
            backBox.SetBounds(buttonTexture, backPosition);
            deleteBox.SetBounds(buttonTexture, deletePosition);
            selectBox.SetBounds(buttonTexture, selectPosition);

            for (int i = 0; i < slotBoxes.Count; i++)
            {
                if (i < RowCount)
                {
                    slotBoxes[i].SetBounds(highlightTexture, GetRowTextPosition(i) + new Vector2(-63, -15));
                }
                else
                {
                    slotBoxes[i].bounds = new Rectangle(-100, -100, 0, 0);
                }
            }
        }

        /// <summary>
        /// Where a row's text starts.
        /// </summary>
        private Vector2 GetRowTextPosition(int row)
        {
            return startingDescriptionTextPosition + new Vector2(0, row * (Fonts.GearInfoFont.LineSpacing + 27));
        }

        /// <summary>
        /// The title on the plank.
        /// </summary>
        private string TitleText
        {
            get { return mode == SaveLoadScreenMode.Save ? "Save Game" : "Load Game"; }
        }

        /// <summary>
        /// Selects, saves, loads or deletes a slot. A tap released on a row chooses it, a press
        /// or hover only highlights it.
        /// </summary>
        public override void HandleInput()
        {
            // rows
            bool rowTouched = false;
            bool rowTriggered = false;
            for (int i = 0; i < RowCount && !rowTouched; i++)
            {
                if (slotBoxes[i].IsTriggered())
                {
                    currentSlot = i;
                    rowTouched = rowTriggered = true;
                }
                else if (slotBoxes[i].IsDown())
                {
                    currentSlot = i;
                    rowTouched = true;
                }
            }
            for (int i = 0; i < RowCount && !rowTouched; i++)
            {
                if (slotBoxes[i].IsHover())
                {
                    currentSlot = i;
                    rowTouched = true;
                }
            }

            if (InputManager.IsActionTriggered(InputManager.Action.Back) || backBox.IsTriggered())
            {
                ExitScreen();
            }
            else if (rowTriggered || selectBox.IsTriggered() || InputManager.IsActionTriggered(InputManager.Action.Ok))
            {
                SelectSlot();
            }
            else if (deleteBox.IsTriggered() || InputManager.IsActionTriggered(InputManager.Action.DropUnEquip))
            {
                if (IsSaveSelected)
                {
                    MessageBoxScreen confirmDelete = new MessageBoxScreen("Are you sure you want to delete this save game?", false);
                    confirmDelete.Accepted += ConfirmDeleteAccepted;
                    ScreenManager.AddScreen(confirmDelete);
                }
            }
            else if (InputManager.IsActionTriggered(InputManager.Action.CursorDown))
            {
                currentSlot = Math.Min(currentSlot + 1, RowCount - 1);
            }
            else if (InputManager.IsActionTriggered(InputManager.Action.CursorUp))
            {
                currentSlot = Math.Max(currentSlot - 1, 0);
            }
        }

        #endregion

        #region Save, Load and Delete

        /// <summary>
        /// Saves into the highlighted row (the new slot at once, a save after confirming), or
        /// loads it (confirming first over a running game).
        /// </summary>
        private void SelectSlot()
        {
            if (mode == SaveLoadScreenMode.Save)
            {
                if (IsSaveSelected)
                {
                    MessageBoxScreen confirmOverwrite = new MessageBoxScreen("Are you sure you want to overwrite this save game?", false);
                    confirmOverwrite.Accepted += ConfirmSaveAccepted;
                    ScreenManager.AddScreen(confirmOverwrite);
                }
                else if (currentSlot < RowCount)
                {
                    ConfirmSaveAccepted(null, EventArgs.Empty);
                }
            }
            else if (IsSaveSelected)
            {
                if (Session.IsActive)
                {
                    MessageBoxScreen confirmLoad = new MessageBoxScreen("Are you sure you want to load this game?", false);
                    confirmLoad.Accepted += ConfirmLoadAccepted;
                    ScreenManager.AddScreen(confirmLoad);
                }
                else
                {
                    ConfirmLoadAccepted(null, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Saves the running game into the highlighted row (a new file for the new slot) and
        /// closes the screen.
        /// </summary>
        private void ConfirmSaveAccepted(object sender, EventArgs e)
        {
            SaveGameDescription overwriteDescription = IsSaveSelected ? saveGameDescriptions[currentSlot] : null;

            // the session records the slot before writing it
            Session.singleton.saveSlot = currentSlot;
            Session.SaveSession(overwriteDescription, false);
            Session.LastSessionNumber = currentSlot;

            RefreshSaveGameDescriptions();
            ExitScreen();
        }

        /// <summary>
        /// Loads the highlighted save behind the loading screen, which closes every screen.
        /// </summary>
        private void ConfirmLoadAccepted(object sender, EventArgs e)
        {
            if (IsSaveSelected)
            {
                LoadingScreen.Load(ScreenManager, true, new GameplayScreen(saveGameDescriptions[currentSlot]));
            }
        }

        /// <summary>
        /// Deletes the highlighted save and shows the list without it.
        /// </summary>
        private void ConfirmDeleteAccepted(object sender, EventArgs e)
        {
            if (IsSaveSelected)
            {
                Session.DeleteSaveGame(saveGameDescriptions[currentSlot]);
                RefreshSaveGameDescriptions();
                UpdateInputBoxes();
            }
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the save slots and buttons.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.GetAndBeginSpriteBatchNoScale(SpriteSortMode.Deferred, null);

            spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);
            spriteBatch.Draw(plankTexture, plankPosition, Color.White);
            spriteBatch.Draw(lineBorderTexture, lineBorderPosition, Color.White);
            spriteBatch.DrawString(Fonts.HeaderFont, TitleText, titleTextPosition, Fonts.TitleColor);

            // rows: the saves, then the new slot
            for (int i = 0; i < RowCount; i++)
            {
                Vector2 textPosition = GetRowTextPosition(i);
                Color color = Color.Black;
                if (i == currentSlot)
                {
                    color = Fonts.HighlightColor;
                    spriteBatch.Draw(highlightTexture, textPosition + new Vector2(-63, -15), Color.White);
                    spriteBatch.Draw(arrowTexture, textPosition + new Vector2(-60, -18), Color.White);
                }

                if (i < saveGameDescriptions.Count)
                {
                    SaveGameDescription description = saveGameDescriptions[i];
                    spriteBatch.DrawString(Fonts.GearInfoFont, description.MaxCharacterDescription ?? string.Empty, textPosition, color);
                    spriteBatch.DrawString(Fonts.GearInfoFont, description.LowestFloorLevelString ?? string.Empty, new Vector2(floorColumnX, textPosition.Y), color);
                    spriteBatch.DrawString(Fonts.GearInfoFont, description.ElapsedTime ?? string.Empty, new Vector2(timeColumnX, textPosition.Y), color);
                }
                else
                {
                    spriteBatch.DrawString(Fonts.GearInfoFont, "New Save Slot", textPosition, color);
                }
            }

            if (RowCount == 0)
            {
                spriteBatch.DrawString(Fonts.GearInfoFont, "No Save Games Available", startingDescriptionTextPosition, Color.Black);
            }

            // buttons: Delete only on a save, Select on any row
            spriteBatch.Draw(buttonTexture, backPosition, Color.White);
            Fonts.DrawCenteredText(spriteBatch, Fonts.ButtonNamesFont, "Back", backPosition, buttonTexture.Bounds);
            if (IsSaveSelected)
            {
                spriteBatch.Draw(buttonTexture, deletePosition, Color.White);
                Fonts.DrawCenteredText(spriteBatch, Fonts.ButtonNamesFont, "Delete", deletePosition, buttonTexture.Bounds);
            }
            if (currentSlot < RowCount)
            {
                spriteBatch.Draw(buttonTexture, selectPosition, Color.White);
                Fonts.DrawCenteredText(spriteBatch, Fonts.ButtonNamesFont, mode == SaveLoadScreenMode.Save ? "Save" : "Load", selectPosition, buttonTexture.Bounds);
            }

            spriteBatch.End();
        }

        #endregion
    }
}
