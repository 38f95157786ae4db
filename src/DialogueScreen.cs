using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Popup showing a title and a block of text, closed with a button.
    /// </summary>
    class DialogueScreen : GameScreen
    {
        #region Fields

        private Texture2D fadeTexture;
        private Texture2D backgroundTexture;
        private Texture2D plankTexture;
        private Texture2D buttonTexture;
        private Vector2 plankPosition;
        protected InputBox continueBox;

        /// <summary>
        /// DialogueText as last wrapped, and its lines.
        /// </summary>
        private string wrappedText;
        private List<string> textLines = new List<string>();

        protected readonly Vector2 continuePosition = new Vector2(669, 437);
        private readonly Vector2 textPosition = new Vector2(120, 120);

        /// <summary>
        /// Width the text is wrapped to, and the lines that fit between the title and the button.
        /// </summary>
        private const int textWidth = 560;
        private const int maximumLines = 14;

        protected const string continueText = "Continue";

        #endregion

        #region Properties

        /// <summary>
        /// Title of the dialogue.
        /// </summary>
        public string TitleText { get; set; }

        /// <summary>
        /// Body text of the dialogue.
        /// </summary>
        public string DialogueText { get; set; }

        #endregion

        #region Initialization

        /// <summary>
        /// Creates an empty dialogue popup; set TitleText and DialogueText before adding it.
        /// </summary>
        public DialogueScreen()
        {
            IsPopup = true;

            continueBox = new InputBox();
            AddInputBox(continueBox);
        }

        #endregion

        #region GameScreen Overrides

        /// <summary>
        /// Loads the dialogue textures.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            fadeTexture = content.Load<Texture2D>("Textures\\GameScreens\\FadeScreen");
            backgroundTexture = content.Load<Texture2D>("Textures\\GameScreens\\GameScreenBkgd");
            plankTexture = content.Load<Texture2D>("Textures\\MainMenu\\MainMenuPlank03");
            buttonTexture = content.Load<Texture2D>("Textures\\Buttons\\PhoneButton");

            plankPosition = new Vector2((InfiniteCaveGame.DISPLAY_WIDTH - plankTexture.Width) / 2, 38);
            continueBox.SetBounds(buttonTexture, continuePosition);
        }

        /// <summary>
        /// Closes the dialogue on its button, Ok or Back.
        /// </summary>
        public override void HandleInput()
        {
            if (continueBox.IsTriggered() ||
                InputManager.IsActionTriggered(InputManager.Action.Ok) ||
                InputManager.IsActionTriggered(InputManager.Action.Back))
            {
                ExitScreen();
            }
        }

        /// <summary>
        /// Draws the title, the wrapped text and the button.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // The text is wrapped again only when it changed.
            if (!ReferenceEquals(wrappedText, DialogueText))
            {
                wrappedText = DialogueText;
                textLines = Fonts.BreakTextIntoList(DialogueText, Fonts.DescriptionFont, textWidth);
            }

            SpriteBatch spriteBatch = BeginDialogue();

            Vector2 linePosition = textPosition;
            for (int i = 0; i < textLines.Count && i < maximumLines; i++)
            {
                spriteBatch.DrawString(Fonts.DescriptionFont, textLines[i], linePosition, Fonts.DescriptionColor);
                linePosition.Y += Fonts.DescriptionFont.LineSpacing + 4;
            }

            // The button is shown only while the dialogue has the focus.
            if (IsActive)
            {
                DrawButton(spriteBatch, continueText, continuePosition);
            }

            spriteBatch.End();
        }

        /// <summary>
        /// Begins the page and draws the title centred on the plank; the caller draws the rest
        /// and ends the sprite batch.
        /// </summary>
        protected SpriteBatch BeginDialogue()
        {
            SpriteBatch spriteBatch = ScreenManager.BeginPage(fadeTexture, backgroundTexture);
            spriteBatch.Draw(plankTexture, plankPosition, Color.White);
            Vector2 titlePosition = Fonts.GetCenterPositionInButton(Fonts.HeaderFont, TitleText, plankPosition, plankTexture.Bounds);
            spriteBatch.DrawString(Fonts.HeaderFont, TitleText, titlePosition, Fonts.TitleColor);
            return spriteBatch;
        }

        /// <summary>
        /// Places a button's input box at a position on the dialogue's button texture.
        /// </summary>
        protected void SetButtonBounds(InputBox box, Vector2 position)
        {
            box.SetBounds(buttonTexture, position);
        }

        /// <summary>
        /// Draws a dialogue button with its label.
        /// </summary>
        protected void DrawButton(SpriteBatch spriteBatch, string text, Vector2 position)
        {
            spriteBatch.Draw(buttonTexture, position, Color.White);
            Fonts.DrawCenteredText(spriteBatch, Fonts.ButtonNamesFont, text, position, buttonTexture.Bounds);
        }

        #endregion
    }
}
