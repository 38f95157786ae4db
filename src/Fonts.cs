using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// The game's sprite fonts and text colours, with text layout and drawing helpers.
    /// </summary>
    public static class Fonts
    {
        #region Fonts

        /// <summary>
        /// Font for titles and menu planks.
        /// </summary>
        public static SpriteFont HeaderFont { get; private set; }

        /// <summary>
        /// Font for help, description and statistics lines.
        /// </summary>
        public static SpriteFont DescriptionFont { get; private set; }

        /// <summary>
        /// Font for button labels and gold.
        /// </summary>
        public static SpriteFont ButtonNamesFont { get; private set; }

        /// <summary>
        /// Font for list rows, save rows and dialog messages.
        /// </summary>
        public static SpriteFont GearInfoFont { get; private set; }

        /// <summary>
        /// Font for column headers.
        /// </summary>
        public static SpriteFont CaptionFont { get; private set; }

        /// <summary>
        /// Font for combat damage and status floaters.
        /// </summary>
        public static SpriteFont DamageFont { get; private set; }

        #endregion

        #region Colors

        /// <summary>
        /// Colour of plank titles.
        /// </summary>
        public static Color TitleColor { get; private set; }

        /// <summary>
        /// Colour of the selected row.
        /// </summary>
        public static Color HighlightColor { get; private set; }

        /// <summary>
        /// Colour of a normal row.
        /// </summary>
        public static Color DisplayColor { get; private set; }

        /// <summary>
        /// Colour of column headers.
        /// </summary>
        public static Color CaptionColor { get; private set; }

        /// <summary>
        /// Colour of description text.
        /// </summary>
        public static Color DescriptionColor { get; private set; }

        /// <summary>
        /// Colour of dialog text and counts.
        /// </summary>
        public static Color CountColor { get; private set; }

        /// <summary>
        /// Colour of a row the character cannot use.
        /// </summary>
        public static Color RestrictionColor { get; private set; }

        #endregion

        #region Content

        /// <summary>
        /// Loads the fonts.
        /// </summary>
        public static void LoadContent(ContentManager contentManager)
        {
            throw new NotImplementedException("[screens]");
        }

        /// <summary>
        /// Releases the fonts.
        /// </summary>
        public static void UnloadContent()
        {
            throw new NotImplementedException("[screens]");
        }

        #endregion

        #region Text Helpers

        /// <summary>
        /// Wraps text after a number of characters per line, keeping at most maxLines lines.
        /// </summary>
        public static string BreakTextIntoLines(string text, int maximumCharactersPerLine, int maximumLines)
        {
            throw new NotImplementedException("[screens]");
        }

        /// <summary>
        /// Wraps text to a pixel width; each newline starts a new paragraph.
        /// </summary>
        public static List<string> BreakTextIntoList(string text, SpriteFont font, int rowWidth)
        {
            throw new NotImplementedException("[screens]");
        }

        /// <summary>
        /// Formats an amount of gold for display.
        /// </summary>
        public static string GetGoldString(int gold)
        {
            throw new NotImplementedException("[screens]");
        }

        /// <summary>
        /// Position at which text is centred in a button drawn at buttonPosition.
        /// </summary>
        public static Vector2 GetCenterPositionInButton(SpriteFont font, string text, Vector2 buttonPosition, Rectangle buttonBounds)
        {
            throw new NotImplementedException("[screens]");
        }

        #endregion

        #region Drawing Helpers

        /// <summary>
        /// Draws text centred in a button drawn at position.
        /// </summary>
        public static void DrawCenteredText(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Rectangle bounds)
        {
            throw new NotImplementedException("[screens]");
        }

        /// <summary>
        /// Draws text centred in a button drawn at position, with a colour and scale.
        /// </summary>
        public static void DrawCenteredText(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Rectangle bounds, Color color, float scale)
        {
            throw new NotImplementedException("[screens]");
        }

        /// <summary>
        /// Draws text centred in bounds, shrunk to fit them.
        /// </summary>
        public static void DrawCenteredScaledText(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Rectangle bounds)
        {
            throw new NotImplementedException("[screens]");
        }

        /// <summary>
        /// Draws text centred in bounds, shrunk to fit them, in a colour.
        /// </summary>
        public static void DrawCenteredScaledText(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Rectangle bounds, Color color)
        {
            throw new NotImplementedException("[screens]");
        }

        /// <summary>
        /// Draws text fitted into a column of maxWidth pixels.
        /// </summary>
        public static void DrawString(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, int maxWidth, Color color)
        {
            throw new NotImplementedException("[screens]");
        }

        /// <summary>
        /// Draws text with a border around the glyphs.
        /// </summary>
        public static void DrawBorderedText(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color color, Color borderColor, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth, int borderWidth)
        {
            throw new NotImplementedException("[screens]");
        }

        /// <summary>
        /// Draws bordered text kept horizontally between minX and maxX.
        /// </summary>
        public static void DrawBorderedText(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color color, Color borderColor, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth, int borderWidth, int minX, int maxX)
        {
            throw new NotImplementedException("[screens]");
        }

        /// <summary>
        /// Draws bordered text centred on position, kept horizontally between minX and maxX.
        /// </summary>
        public static void DrawBorderedCenteredText(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color color, float layerDepth, int minX, int maxX)
        {
            throw new NotImplementedException("[screens]");
        }

        #endregion
    }
}
