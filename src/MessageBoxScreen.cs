using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Popup message: a confirmation raising Accepted, a one-button notice, or a buttonless loading box.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        #region Fields

        private string title;
        private string message;
        private string buttonText;
        private bool includeUsageText;

        /// <summary>
        /// Which of the three forms this box is.
        /// </summary>
        private enum BoxKind
        {
            Confirmation,
            Notice,
            NoButtons
        }

        private BoxKind kind;

        private Texture2D backgroundTexture;
        private Vector2 backgroundPosition;
        private Texture2D fadeTexture;
        private Texture2D buttonTexture;

        private Vector2 titlePosition;
        private Vector2 messagePosition;

        /// <summary>
        /// Right button: Yes for a confirmation, the single button for a notice.
        /// </summary>
        private Vector2 acceptPosition;
        private InputBox acceptBox;

        /// <summary>
        /// Left button: No, only for a confirmation.
        /// </summary>
        private Vector2 cancelPosition;
        private InputBox cancelBox;

        /// <summary>
        /// Title of a confirmation box, and the usage line the flag adds to its message.
        /// </summary>
        private const string ConfirmationTitle = "Confirmation";
        private const string UsageText = "\nEnter = Yes, Esc = No";

        #endregion

        #region Events

        /// <summary>
        /// Raised when the message is confirmed: Yes on a confirmation, the button on a notice.
        /// </summary>
        public event EventHandler<EventArgs> Accepted;

        #endregion

        #region Initialization

        /// <summary>
        /// Creates a Yes/No confirmation box; includeUsageText adds a line naming the keys.
        /// </summary>
        public MessageBoxScreen(string message, bool includeUsageText)
            : this(ConfirmationTitle, message, BoxKind.Confirmation)
        {
            this.includeUsageText = includeUsageText;
        }

        /// <summary>
        /// Creates a box without buttons, closed by its owner through ExitScreen.
        /// </summary>
        public MessageBoxScreen(string title, string message)
            : this(title, message, BoxKind.NoButtons)
        {
        }

        /// <summary>
        /// Creates a notice with a single button.
        /// </summary>
        public MessageBoxScreen(string title, string message, string buttonText)
            : this(title, message, BoxKind.Notice)
        {
            this.buttonText = buttonText;
        }

        /// <summary>
        /// Shared setup. Boxes may be made on any thread, so this only keeps the text; content is
        /// loaded when the box is added.
        /// </summary>
        private MessageBoxScreen(string title, string message, BoxKind kind)
        {
            this.title = title;
            this.message = message;
            this.kind = kind;

            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);

            acceptBox = new InputBox();
            cancelBox = new InputBox();
            AddInputBox(acceptBox);
            AddInputBox(cancelBox);
        }

        #endregion

        #region GameScreen Overrides

        /// <summary>
        /// Loads the box textures and lays out the text and the buttons.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            backgroundTexture = content.Load<Texture2D>("Textures\\MainMenu\\Confirm");
            fadeTexture = content.Load<Texture2D>("Textures\\GameScreens\\FadeScreen");
            buttonTexture = content.Load<Texture2D>("Textures\\Buttons\\PhoneButton");

            Rectangle display = InfiniteCaveGame.DISPLAY_RECTANGLE;
            backgroundPosition = new Vector2((display.Width - backgroundTexture.Width) / 2, (display.Height - backgroundTexture.Height) / 2);

            // The title is centred 31 pixels into the box, as on the loading box.
            titlePosition = new Vector2(
                backgroundPosition.X + (int)((backgroundTexture.Width - Fonts.HeaderFont.MeasureString(title).X) / 2),
                backgroundPosition.Y + 31);

            // The message is wrapped to the box and centred under the title.
            message = Fonts.BreakTextIntoLines(message + (includeUsageText ? UsageText : string.Empty), 36, 10);
            messagePosition = new Vector2(
                backgroundPosition.X + (int)((backgroundTexture.Width - Fonts.GearInfoFont.MeasureString(message).X) / 2),
                titlePosition.Y + Fonts.HeaderFont.LineSpacing + 10);

            // The buttons sit just below the box: No on the left and Yes on the right, or the
            // single button in the middle.
            float buttonY = backgroundPosition.Y + backgroundTexture.Height + 8;
            if (kind == BoxKind.Confirmation)
            {
                cancelPosition = new Vector2(display.Width / 2 - buttonTexture.Width - 20, buttonY);
                acceptPosition = new Vector2(display.Width / 2 + 20, buttonY);
                cancelBox.SetBounds(buttonTexture, cancelPosition);
                acceptBox.SetBounds(buttonTexture, acceptPosition);
            }
            else if (kind == BoxKind.Notice)
            {
                acceptPosition = new Vector2((display.Width - buttonTexture.Width) / 2, buttonY);
                acceptBox.SetBounds(buttonTexture, acceptPosition);
            }
        }

        /// <summary>
        /// Raises Accepted or closes the box. A confirmation accepts on Yes or Ok and closes on No
        /// or Back; a notice accepts on its button, Ok or Back; a box without buttons ignores input.
        /// </summary>
        public override void HandleInput()
        {
            bool okAction = InputManager.IsActionTriggered(InputManager.Action.Ok);
            bool backAction = InputManager.IsActionTriggered(InputManager.Action.Back);

            if (kind == BoxKind.Confirmation)
            {
                if (acceptBox.IsTriggered() || okAction)
                {
                    Accept();
                }
                else if (cancelBox.IsTriggered() || backAction)
                {
                    ExitScreen();
                }
            }
            else if (kind == BoxKind.Notice)
            {
                if (acceptBox.IsTriggered() || okAction || backAction)
                {
                    Accept();
                }
            }
        }

        /// <summary>
        /// Raises Accepted and closes the box.
        /// </summary>
        private void Accept()
        {
            if (Accepted != null)
            {
                Accepted(this, EventArgs.Empty);
            }

            ExitScreen();
        }

        /// <summary>
        /// Draws the faded background, the box, the text and the buttons.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.GetAndBeginSpriteBatchNoScale();
            Color fade = Color.White * TransitionAlpha;

            // Only the first popup of a frame darkens the screens below.
            if (!ScreenManager.FadedoutTextureDrawn)
            {
                ScreenManager.FadedoutTextureDrawn = true;
                spriteBatch.Draw(fadeTexture, InfiniteCaveGame.DISPLAY_RECTANGLE, fade);
            }

            spriteBatch.Draw(backgroundTexture, backgroundPosition, fade);
            spriteBatch.DrawString(Fonts.HeaderFont, title, titlePosition, Fonts.CountColor * TransitionAlpha);
            spriteBatch.DrawString(Fonts.GearInfoFont, message, messagePosition, Fonts.CountColor * TransitionAlpha);

            if (kind == BoxKind.Confirmation)
            {
                spriteBatch.Draw(buttonTexture, cancelPosition, fade);
                Fonts.DrawCenteredText(spriteBatch, Fonts.ButtonNamesFont, "No", cancelPosition, buttonTexture.Bounds, fade, 1f);
                spriteBatch.Draw(buttonTexture, acceptPosition, fade);
                Fonts.DrawCenteredText(spriteBatch, Fonts.ButtonNamesFont, "Yes", acceptPosition, buttonTexture.Bounds, fade, 1f);
            }
            else if (kind == BoxKind.Notice)
            {
                spriteBatch.Draw(buttonTexture, acceptPosition, fade);
                Fonts.DrawCenteredText(spriteBatch, Fonts.ButtonNamesFont, buttonText, acceptPosition, buttonTexture.Bounds, fade, 1f);
            }

            spriteBatch.End();
        }

        #endregion
    }
}
