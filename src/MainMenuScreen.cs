using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// The title menu, also opened over a running game as the pause menu.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        #region Fields

        private Texture2D backgroundTexture;
        private Vector2 backgroundPosition;

        private Texture2D descriptionAreaTexture;
        private Vector2 descriptionAreaPosition;
        private Vector2 descriptionAreaTextPosition;
        private Texture2D iconTexture;
        private Vector2 iconPosition;

        private Texture2D plankTexture1;
        private Texture2D plankTexture2;

        private Texture2D phoneButton;
        private Vector2 selectPosition;
        private InputBox selectBox;

        private Texture2D scrollUpTexture;
        private Texture2D scrollDownTexture;
        private Vector2 scrollUpPosition;
        private Vector2 scrollDownPosition;
        private InputBox scrollUpBox;
        private InputBox scrollDownBox;

        private MenuEntry controlsMenuEntry;
        private MenuEntry filterGearMenuEntry;

        /// <summary>
        /// Index of the first entry shown; the menu scrolls when it has more entries than fit.
        /// </summary>
        private int firstVisibleEntry;

        /// <summary>
        /// Entries shown at once. The planks stack down from y = 22, each overlapping the one
        /// above by 7 pixels as on the audio screen, so six 60-pixel planks end at y = 347.
        /// </summary>
        private const int maximumVisibleEntries = 6;
        private const int firstEntryY = 22;
        private const int plankOverlap = 7;

        /// <summary>
        /// X of the planks, alternating between the two plank textures as on the audio screen.
        /// </summary>
        private const int plankX1 = 456;
        private const int plankX2 = 447;

        /// <summary>
        /// Bounds of the boxes of entries scrolled out of view: off the screen even with
        /// InputScreen's 20-pixel margins.
        /// </summary>
        private static readonly Rectangle hiddenBounds = new Rectangle(-100, -100, 0, 0);

        #endregion

        #region Initialization

        /// <summary>
        /// Creates the menu's entries. Entry i owns input box i, so every entry is added before any
        /// other box: the game's entries (Back to Game or Continue, New Game, Save, Load) come
        /// first, then the settings and the rest, then the other boxes.
        /// </summary>
        public MainMenuScreen()
        {
            // The game's entries: over a running game, back to it and saving; otherwise
            // continuing from the autosave when there is one.
            if (Session.IsActive)
            {
                AddEntry("Back to Game", "Return to your journey", BackToGameMenuEntrySelected);
            }
            else if (Session.AutoSave != null)
            {
                AddEntry("Continue", "Continue from where you left", ContinueMenuEntrySelected);
            }
            AddEntry("New Game", "Start a new journey into the cave", NewGameMenuEntrySelected);
            if (Session.IsActive)
            {
                AddEntry("Save Game", "Save your journey", SaveGameMenuEntrySelected);
                AddEntry("Multiplayer", "Fight another player's party", (s, e) => { ExitScreen(); InfiniteCaveGame.StartMultiplayerCombat(); });
            }
            AddEntry("Load Game", "Load a saved journey", LoadGameMenuEntrySelected);

            AddEntry("Audio", "Sounds, music and volume", AudioMenuEntrySelected);
            AddEntry("Help", "Hints for your journey", HelpMenuEntrySelected);
            AddEntry("Credits", "Who made the game", CreditsMenuEntrySelected);
            AddEntry("Website", "Visit the game's website", WebsiteMenuEntrySelected);
            controlsMenuEntry = AddEntry(ControlsButtonString(), ControlsDescriptionString(), ControlsMenuEntrySelected);
            filterGearMenuEntry = AddEntry(FilterGearButtonString(), FilterGearDescriptionString(), FilterGearMenuEntrySelected);

            // Only a game still in trial mode can buy the removal of its ads.
            if (InfiniteCaveGame.IsTrialMode)
            {
                AddEntry("Remove Ads", "Buy the game and remove the ads", RemoveAdsMenuEntrySelected);
            }

            AddEntry("Exit", "Close the game", ExitMenuEntrySelected);

            // These boxes get their bounds in LoadContent.
            selectBox = new InputBox();
            scrollUpBox = new InputBox();
            scrollDownBox = new InputBox();
            AddInputBox(selectBox);
            AddInputBox(scrollUpBox);
            AddInputBox(scrollDownBox);
        }

        /// <summary>
        /// Adds an entry with its handler and its input box; the box's bounds are set once the
        /// plank textures are loaded.
        /// </summary>
        private MenuEntry AddEntry(string text, string description, EventHandler<EventArgs> selected)
        {
            MenuEntry entry = new MenuEntry(text);
            entry.Description = description;
            entry.Font = Fonts.HeaderFont;
            entry.Selected += selected;

            MenuEntries.Add(entry);
            AddMenuBox(new InputBox());

            return entry;
        }

        #endregion

        #region GameScreen Overrides

        /// <summary>
        /// Loads the menu textures and lays out the entries, with the audio screen's layout.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            backgroundTexture = content.Load<Texture2D>("Textures\\MainMenu\\MainMenu");
            descriptionAreaTexture = content.Load<Texture2D>("Textures\\MainMenu\\MainMenuInfoSpace");
            iconTexture = content.Load<Texture2D>("Textures\\MainMenu\\GameLogo");
            plankTexture1 = content.Load<Texture2D>("Textures\\MainMenu\\MainMenuPlank");
            plankTexture2 = content.Load<Texture2D>("Textures\\MainMenu\\MainMenuPlank02");
            phoneButton = content.Load<Texture2D>("Textures\\Buttons\\PhoneButton");
            scrollUpTexture = content.Load<Texture2D>("Textures\\GameScreens\\ScrollUp");
            scrollDownTexture = content.Load<Texture2D>("Textures\\GameScreens\\ScrollDown");

            Rectangle displayRectangle = InfiniteCaveGame.DISPLAY_RECTANGLE;
            backgroundPosition = new Vector2(
                (displayRectangle.Width - backgroundTexture.Width) / 2, (displayRectangle.Height - backgroundTexture.Height) / 2);

            // Positions are offsets from the background, as on the audio screen.
            descriptionAreaPosition = backgroundPosition + new Vector2(100, 87);
            descriptionAreaTextPosition = backgroundPosition + new Vector2(100, 248);
            iconPosition = backgroundPosition + new Vector2(126, 53);
            selectPosition = backgroundPosition + new Vector2(530, 387);
            selectBox.SetBounds(phoneButton, selectPosition);

            for (int i = 0; i < MenuEntries.Count; i++)
            {
                MenuEntries[i].Texture = (i % 2 == 0) ? plankTexture1 : plankTexture2;
            }

            // The scroll arrows sit right of the planks, level with the first and last rows.
            int plankRight = Math.Max(plankX1 + plankTexture1.Width, plankX2 + plankTexture2.Width);
            float arrowX = Math.Min(plankRight + 4, displayRectangle.Width - scrollUpTexture.Width);
            int rowPitch = plankTexture1.Height - plankOverlap;
            scrollUpPosition = new Vector2(arrowX, firstEntryY);
            scrollDownPosition = new Vector2(arrowX, firstEntryY + (maximumVisibleEntries - 1) * rowPitch + plankTexture1.Height - scrollDownTexture.Height);

            UpdateEntryPositions();

            base.LoadContent();
        }

        /// <summary>
        /// Handles the menu entries, the select button and the scroll arrows; Back returns to a
        /// running game.
        /// </summary>
        public override void HandleInput()
        {
            if (Session.IsActive && InputManager.IsActionTriggered(InputManager.Action.Back))
            {
                ExitScreen();
                return;
            }

            // Set before base.HandleInput so that call sees this frame's select press.
            selectButtonActivated = selectBox.IsTriggered();
            base.HandleInput();

            // The arrows scroll by one entry, taking the highlight along when it would leave the
            // view.
            if (IsScrollable() && scrollUpBox.IsTriggered())
            {
                firstVisibleEntry = Math.Max(0, firstVisibleEntry - 1);
                selectedEntry = Math.Min(selectedEntry, firstVisibleEntry + maximumVisibleEntries - 1);
            }
            else if (IsScrollable() && scrollDownBox.IsTriggered())
            {
                firstVisibleEntry = Math.Min(MenuEntries.Count - maximumVisibleEntries, firstVisibleEntry + 1);
                selectedEntry = Math.Max(selectedEntry, firstVisibleEntry);
            }

            // A highlight moved by the keys scrolls the view with it.
            if (selectedEntry < firstVisibleEntry)
            {
                firstVisibleEntry = selectedEntry;
            }
            else if (selectedEntry >= firstVisibleEntry + maximumVisibleEntries)
            {
                firstVisibleEntry = selectedEntry - maximumVisibleEntries + 1;
            }

            UpdateEntryPositions();
        }

        /// <summary>
        /// Draws the background, the entries and the selected entry's description.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.GetAndBeginSpriteBatchNoScale(SpriteSortMode.Deferred, null);
            spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);
            spriteBatch.Draw(descriptionAreaTexture, descriptionAreaPosition, Color.White);
            spriteBatch.Draw(iconTexture, iconPosition, Color.White);

            for (int i = firstVisibleEntry; i < MenuEntries.Count && i < firstVisibleEntry + maximumVisibleEntries; i++)
            {
                // The highlight only shows while this screen is the active one.
                MenuEntries[i].Draw(this, IsActive && i == selectedEntry, gameTime);
            }

            // The description is centred in the description area.
            MenuEntry selectedMenuEntry = SelectedMenuEntry;
            if (selectedMenuEntry != null && !string.IsNullOrEmpty(selectedMenuEntry.Description))
            {
                Vector2 descriptionSize = Fonts.DescriptionFont.MeasureString(selectedMenuEntry.Description);
                Vector2 descriptionPosition = descriptionAreaTextPosition
                    + new Vector2((float)Math.Floor((descriptionAreaTexture.Width - descriptionSize.X) / 2), 0);
                spriteBatch.DrawString(Fonts.DescriptionFont, selectedMenuEntry.Description, descriptionPosition, Color.White);
            }

            if (IsScrollable())
            {
                spriteBatch.Draw(scrollUpTexture, scrollUpPosition, Color.White);
                spriteBatch.Draw(scrollDownTexture, scrollDownPosition, Color.White);
            }

            spriteBatch.Draw(phoneButton, selectPosition, Color.White);
            Fonts.DrawCenteredText(spriteBatch, Fonts.ButtonNamesFont, "Select", selectPosition, phoneButton.Bounds);

            spriteBatch.End();
        }

        #endregion

        #region Layout

        /// <summary>
        /// Whether the menu has more entries than fit.
        /// </summary>
        private bool IsScrollable()
        {
            return MenuEntries.Count > maximumVisibleEntries;
        }

        /// <summary>
        /// Places the visible entries' planks in their rows and moves their boxes with them; the
        /// boxes of the other entries and of the arrows of a menu that fits are moved off screen.
        /// </summary>
        private void UpdateEntryPositions()
        {
            for (int i = 0; i < MenuEntries.Count; i++)
            {
                MenuEntry entry = MenuEntries[i];
                int row = i - firstVisibleEntry;
                float x = (i % 2 == 0) ? plankX1 : plankX2;

                if (row >= 0 && row < maximumVisibleEntries)
                {
                    entry.Position = new Vector2(x, firstEntryY + row * (entry.Texture.Height - plankOverlap));
                    InputBoxes[i].bounds = entry.GetBounds();
                }
                else
                {
                    InputBoxes[i].bounds = hiddenBounds;
                }
            }

            if (IsScrollable())
            {
                scrollUpBox.SetBounds(scrollUpTexture, scrollUpPosition);
                scrollDownBox.SetBounds(scrollDownTexture, scrollDownPosition);
            }
            else
            {
                scrollUpBox.bounds = hiddenBounds;
                scrollDownBox.bounds = hiddenBounds;
            }
        }

        #endregion

        #region Handle Menu Responses

        /// <summary>
        /// Closes the menu over the running game.
        /// </summary>
        private void BackToGameMenuEntrySelected(object sender, EventArgs e)
        {
            ExitScreen();
        }

        /// <summary>
        /// Loads the autosave.
        /// </summary>
        private void ContinueMenuEntrySelected(object sender, EventArgs e)
        {
            SaveGameDescription autoSave = Session.AutoSave;
            if (autoSave != null)
            {
                LoadingScreen.Load(ScreenManager, true, new GameplayScreen(autoSave));
            }
        }

        /// <summary>
        /// Starts a new game from the main game description, after confirming when a game is
        /// running (its unsaved progress would be lost).
        /// </summary>
        private void NewGameMenuEntrySelected(object sender, EventArgs e)
        {
            if (Session.IsActive)
            {
                MessageBoxScreen confirmNewGame = new MessageBoxScreen("Are you sure you want to start a new game?", false);
                confirmNewGame.Accepted += ConfirmNewGameAccepted;
                ScreenManager.AddScreen(confirmNewGame);
            }
            else
            {
                ConfirmNewGameAccepted(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Starts the new game behind the loading screen.
        /// </summary>
        private void ConfirmNewGameAccepted(object sender, EventArgs e)
        {
            GameStartDescription gameStartDescription = ScreenManager.Game.Content.Load<GameStartDescription>("MainGameDescription");
            LoadingScreen.Load(ScreenManager, true, new GameplayScreen(gameStartDescription));
        }

        /// <summary>
        /// Opens the save slots to save the running game.
        /// </summary>
        private void SaveGameMenuEntrySelected(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new SaveLoadScreen(SaveLoadScreen.SaveLoadScreenMode.Save));
        }

        /// <summary>
        /// Opens the save slots to load a game.
        /// </summary>
        private void LoadGameMenuEntrySelected(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new SaveLoadScreen(SaveLoadScreen.SaveLoadScreenMode.Load));
        }

        /// <summary>
        /// Opens the audio settings.
        /// </summary>
        private void AudioMenuEntrySelected(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new AudioScreen());
        }

        /// <summary>
        /// Opens the help page.
        /// </summary>
        private void HelpMenuEntrySelected(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new HelpScreen());
        }

        /// <summary>
        /// Opens the credits.
        /// </summary>
        private void CreditsMenuEntrySelected(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new CreditsScreen());
        }

        /// <summary>
        /// Opens the game's website.
        /// </summary>
        private void WebsiteMenuEntrySelected(object sender, EventArgs e)
        {
            InfiniteCaveGame.OpenWebsite();
        }

        /// <summary>
        /// Switches between the movement arrows and the joystick (kept in GameSettings.json); a
        /// running game rebuilds its movement boxes.
        /// </summary>
        private void ControlsMenuEntrySelected(object sender, EventArgs e)
        {
            InfiniteCaveGame.ToggleControls();
            if (Session.IsActive)
            {
                Session.UpdateGameplayScreenInputBoxes();
            }

            controlsMenuEntry.Text = ControlsButtonString();
            controlsMenuEntry.Description = ControlsDescriptionString();
        }

        /// <summary>
        /// Turns hiding gear above the character's level on or off (kept in GameSettings.json).
        /// </summary>
        private void FilterGearMenuEntrySelected(object sender, EventArgs e)
        {
            InfiniteCaveGame.ToggleFilterGear();

            filterGearMenuEntry.Text = FilterGearButtonString();
            filterGearMenuEntry.Description = FilterGearDescriptionString();
        }

        /// <summary>
        /// Asks the store to buy the ad removal; the game shows the outcome as an alert.
        /// </summary>
        private void RemoveAdsMenuEntrySelected(object sender, EventArgs e)
        {
            _ = InfiniteCaveGame.RemoveAdsAsync();
        }

        /// <summary>
        /// Closes the game.
        /// </summary>
        private void ExitMenuEntrySelected(object sender, EventArgs e)
        {
            InfiniteCaveActivity.CloseApp();
        }

        private string ControlsButtonString()
        {
            return "Controls: " + (InfiniteCaveGame.JoystickControl ? "Joystick" : "Arrows");
        }

        private string ControlsDescriptionString()
        {
            // The description names what a selection would switch to.
            return "Move with the " + (InfiniteCaveGame.JoystickControl ? "arrows" : "joystick") + " instead";
        }

        private string FilterGearButtonString()
        {
            return "Gear Filter: " + (InfiniteCaveGame.FilterByLevelRestriction ? "On" : "Off");
        }

        private string FilterGearDescriptionString()
        {
            return InfiniteCaveGame.FilterByLevelRestriction
                ? "Show gear that is above the level"
                : "Hide gear that is above the level";
        }

        #endregion
    }
}
