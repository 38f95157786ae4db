using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Static page listing the game's credits.
    /// </summary>
    class CreditsScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// The credits, one line each; an empty string leaves a gap.
        /// </summary>
        private readonly string[] creditLines =
        {
            "Infinite Cave",
            "Version " + InfiniteCaveGame.Version,
            "",
            "Made with MonoGame",
            "Text set in DejaVu Sans",
            "",
            "Thank you for playing!"
        };

        private Texture2D backgroundTexture;
        private Vector2 backgroundPosition;
        private Texture2D plankTexture;
        private Vector2 plankPosition;
        private Texture2D lineBorderTexture;
        private Vector2 lineBorderPosition;
        private Texture2D buttonTexture;

        /// <summary>
        /// Back sits where it does on the help page.
        /// </summary>
        private readonly Vector2 backPosition = new Vector2(141, 408);
        private InputBox backBox;

        /// <summary>
        /// The first line's top, as on the help page.
        /// </summary>
        private const int firstLineY = 133;

        #endregion

        #region Initialization

        /// <summary>
        /// Creates the credits page; its back box gets its bounds in LoadContent.
        /// </summary>
        public CreditsScreen()
        {
            backBox = new InputBox();
            AddInputBox(backBox);
        }

        #endregion

        #region GameScreen Overrides

        /// <summary>
        /// Loads the credits textures and lays out the page, centred on the display.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            backgroundTexture = content.Load<Texture2D>("Textures\\MainMenu\\MainMenu");
            plankTexture = content.Load<Texture2D>("Textures\\MainMenu\\MainMenuPlank03");
            lineBorderTexture = content.Load<Texture2D>("Textures\\GameScreens\\LineBorder");
            buttonTexture = content.Load<Texture2D>("Textures\\Buttons\\PhoneButton");

            Rectangle display = InfiniteCaveGame.DISPLAY_RECTANGLE;
            backgroundPosition = new Vector2((display.Width - backgroundTexture.Width) / 2, (display.Height - backgroundTexture.Height) / 2);
            plankPosition = new Vector2((display.Width - plankTexture.Width) / 2, 53);
            lineBorderPosition = new Vector2((display.Width - lineBorderTexture.Width) / 2, 380);

            backBox.SetBounds(buttonTexture, backPosition);
        }

        /// <summary>
        /// Closes the screen on its Back button or the Back action.
        /// </summary>
        public override void HandleInput()
        {
            if (backBox.IsTriggered() || InputManager.IsActionTriggered(InputManager.Action.Back))
            {
                ExitScreen();
            }
        }

        /// <summary>
        /// Draws the title plank, the credits lines and the back button.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.GetAndBeginSpriteBatchNoScale();
            spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);

            spriteBatch.Draw(plankTexture, plankPosition, Color.White);
            Vector2 titlePosition = Fonts.GetCenterPositionInButton(Fonts.HeaderFont, "Credits", plankPosition, plankTexture.Bounds);
            spriteBatch.DrawString(Fonts.HeaderFont, "Credits", titlePosition, Fonts.TitleColor);

            // Each line is centred; the pitch is the help page's.
            for (int i = 0; i < creditLines.Length; i++)
            {
                float lineWidth = Fonts.DescriptionFont.MeasureString(creditLines[i]).X;
                Vector2 linePosition = new Vector2(
                    (float)Math.Floor((InfiniteCaveGame.DISPLAY_WIDTH - lineWidth) / 2),
                    firstLineY + (Fonts.DescriptionFont.LineSpacing + 7) * i);
                spriteBatch.DrawString(Fonts.DescriptionFont, creditLines[i], linePosition, Color.Black);
            }

            spriteBatch.Draw(lineBorderTexture, lineBorderPosition, Color.White);

            spriteBatch.Draw(buttonTexture, backPosition, Color.White);
            Fonts.DrawCenteredText(spriteBatch, Fonts.ButtonNamesFont, "Back", backPosition, buttonTexture.Bounds);

            spriteBatch.End();
        }

        #endregion
    }
}
