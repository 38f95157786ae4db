using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;
using System.Threading;

namespace InfiniteCave
{
    /// <summary>
    /// Shown when the party loses a combat, while the autosave thread writes the pre-combat state.
    /// Once the save is written, the player retries from the autosave or goes to the main menu.
    /// </summary>
    class GameOverScreen : GameScreen
    {
        #region Fields

        private Thread saveThread;

        private Texture2D fadeTexture;
        private Texture2D backgroundTexture;
        private Texture2D buttonTexture;
        private Vector2 backgroundPosition;
        private Vector2 titlePosition;
        private Vector2 messagePosition;

        private Vector2 mainMenuPosition;
        private Vector2 retryPosition;
        private InputBox mainMenuBox;
        private InputBox retryBox;

        private const string titleText = "Game Over";
        private const string savingText = "Your party has fallen.\nSaving...";
        private const string choiceText = "Your party has fallen.\nRetry from the last autosave?";
        private const string mainMenuText = "Main Menu";
        private const string retryText = "Retry";

        #endregion

        #region Initialization

        /// <summary>
        /// Creates the screen with the autosave thread it waits for.
        /// </summary>
        public GameOverScreen(Thread saveThread)
        {
            this.saveThread = saveThread;

            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);

            mainMenuBox = new InputBox();
            retryBox = new InputBox();
            AddInputBox(mainMenuBox);
            AddInputBox(retryBox);
        }

        #endregion

        #region Save Thread

        /// <summary>
        /// Whether the autosave has been written (or there is none to wait for).
        /// </summary>
        private bool IsSaveFinished
        {
            get { return saveThread == null || (saveThread.ThreadState & ThreadState.Stopped) != 0; }
        }

        #endregion

        #region GameScreen Overrides

        /// <summary>
        /// Loads the game over textures, lays out the buttons and starts the save if nobody has.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            fadeTexture = content.Load<Texture2D>("Textures\\GameScreens\\FadeScreen");
            backgroundTexture = content.Load<Texture2D>("Textures\\MainMenu\\Confirm");
            buttonTexture = content.Load<Texture2D>("Textures\\Buttons\\PhoneButton");

            // The box in the middle of the screen, the title 31 pixels into it, the text below.
            Rectangle display = InfiniteCaveGame.DISPLAY_RECTANGLE;
            backgroundPosition = new Vector2((display.Width - backgroundTexture.Width) / 2, (display.Height - backgroundTexture.Height) / 2);
            titlePosition = new Vector2(
                backgroundPosition.X + (int)((backgroundTexture.Width - Fonts.HeaderFont.MeasureString(titleText).X) / 2),
                backgroundPosition.Y + 31);
            messagePosition = new Vector2(backgroundPosition.X + 40, titlePosition.Y + Fonts.HeaderFont.LineSpacing + 10);

            // Main menu on the left and retry on the right, just below the box.
            float buttonY = backgroundPosition.Y + backgroundTexture.Height + 8;
            mainMenuPosition = new Vector2(display.Width / 2 - buttonTexture.Width - 20, buttonY);
            retryPosition = new Vector2(display.Width / 2 + 20, buttonY);
            mainMenuBox.SetBounds(buttonTexture, mainMenuPosition);
            retryBox.SetBounds(buttonTexture, retryPosition);

            // The combat engine starts the thread after adding this screen, unless it already runs.
            if (saveThread != null && saveThread.ThreadState == ThreadState.Unstarted)
            {
                saveThread.Start();
            }
        }

        /// <summary>
        /// Once the save is done, retries from the autosave or returns to the main menu.
        /// </summary>
        public override void HandleInput()
        {
            if (!IsSaveFinished)
            {
                return;
            }

            if (retryBox.IsTriggered() || InputManager.IsActionTriggered(InputManager.Action.Ok))
            {
                Retry();
            }
            else if (mainMenuBox.IsTriggered() || InputManager.IsActionTriggered(InputManager.Action.Back))
            {
                GoToMainMenu();
            }
        }

        /// <summary>
        /// Draws the game over box and, once the save is written, its buttons.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.GetAndBeginSpriteBatchNoScale();
            Color fade = Color.White * TransitionAlpha;

            if (!ScreenManager.FadedoutTextureDrawn)
            {
                ScreenManager.FadedoutTextureDrawn = true;
                spriteBatch.Draw(fadeTexture, InfiniteCaveGame.DISPLAY_RECTANGLE, fade);
            }

            spriteBatch.Draw(backgroundTexture, backgroundPosition, fade);
            spriteBatch.DrawString(Fonts.HeaderFont, titleText, titlePosition, Fonts.CountColor * TransitionAlpha);
            spriteBatch.DrawString(Fonts.GearInfoFont, IsSaveFinished ? choiceText : savingText, messagePosition, Fonts.CountColor * TransitionAlpha);

            if (IsSaveFinished && IsActive)
            {
                spriteBatch.Draw(buttonTexture, mainMenuPosition, fade);
                Fonts.DrawCenteredText(spriteBatch, Fonts.ButtonNamesFont, mainMenuText, mainMenuPosition, buttonTexture.Bounds, fade, 1f);
                spriteBatch.Draw(buttonTexture, retryPosition, fade);
                Fonts.DrawCenteredText(spriteBatch, Fonts.ButtonNamesFont, retryText, retryPosition, buttonTexture.Bounds, fade, 1f);
            }

            spriteBatch.End();
        }

        #endregion

        #region Choices

        /// <summary>
        /// Loads the autosave the thread wrote; without one, goes to the main menu.
        /// </summary>
        private void Retry()
        {
            SaveGameDescription autoSave = Session.AutoSave;
            if (autoSave == null)
            {
                GoToMainMenu();
                return;
            }
            LoadingScreen.Load(ScreenManager, true, new GameplayScreen(autoSave));
        }

        /// <summary>
        /// Ends the session and shows the main menu.
        /// </summary>
        private void GoToMainMenu()
        {
            ScreenManager screenManager = ScreenManager;
            Session.EndSession();
            LoadingScreen.Load(screenManager, false, new MainMenuScreen());
        }

        #endregion
    }
}
