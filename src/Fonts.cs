using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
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
        #region Fields

        /// <summary>
        /// How far behind bordered text its border is drawn.
        /// </summary>
        private const float borderDepthOffset = 0.0001f;

        /// <summary>
        /// Border width of DrawBorderedCenteredText.
        /// </summary>
        private const int centeredBorderWidth = 2;

        #endregion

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
        public static Color TitleColor { get; private set; } = new Color(59, 18, 6);

        /// <summary>
        /// Colour of the selected row.
        /// </summary>
        public static Color HighlightColor { get; private set; } = new Color(241, 173, 10);

        /// <summary>
        /// Colour of a normal row.
        /// </summary>
        public static Color DisplayColor { get; private set; } = new Color(68, 32, 19);

        /// <summary>
        /// Colour of column headers.
        /// </summary>
        public static Color CaptionColor { get; private set; } = new Color(160, 82, 20);

        /// <summary>
        /// Colour of description text.
        /// </summary>
        public static Color DescriptionColor { get; private set; } = new Color(76, 49, 8);

        /// <summary>
        /// Colour of dialog text and counts.
        /// </summary>
        public static Color CountColor { get; private set; } = new Color(79, 24, 44);

        /// <summary>
        /// Colour of a row the character cannot use.
        /// </summary>
        public static Color RestrictionColor { get; private set; } = new Color(128, 118, 108);

        #endregion

        #region Content

        /// <summary>
        /// Loads the fonts (Content/Fonts/*.xnb, built from DejaVu Sans descriptions).
        /// </summary>
        public static void LoadContent(ContentManager contentManager)
        {
            HeaderFont = contentManager.Load<SpriteFont>("Fonts\\HeaderFont");
            DescriptionFont = contentManager.Load<SpriteFont>("Fonts\\DescriptionFont");
            ButtonNamesFont = contentManager.Load<SpriteFont>("Fonts\\ButtonNamesFont");
            GearInfoFont = contentManager.Load<SpriteFont>("Fonts\\GearInfoFont");
            CaptionFont = contentManager.Load<SpriteFont>("Fonts\\CaptionFont");
            DamageFont = contentManager.Load<SpriteFont>("Fonts\\DamageFont");
        }

        /// <summary>
        /// Releases the fonts; the content manager that loaded them owns their textures.
        /// </summary>
        public static void UnloadContent()
        {
            HeaderFont = null;
            DescriptionFont = null;
            ButtonNamesFont = null;
            GearInfoFont = null;
            CaptionFont = null;
            DamageFont = null;
        }

        #endregion

        #region Text Helpers

        /// <summary>
        /// Wraps text at word boundaries so that no line is longer than maximumCharactersPerLine
        /// (a longer word keeps a line of its own), keeping at most maxLines lines. Newlines in
        /// the text start a new line.
        /// </summary>
        public static string BreakTextIntoLines(string text, int maximumCharactersPerLine, int maximumLines)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            List<string> lines = new List<string>();
            foreach (string paragraph in text.Split('\n'))
            {
                StringBuilder line = new StringBuilder();
                foreach (string word in paragraph.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // A word that would pass the limit starts the next line.
                    if (line.Length > 0 && line.Length + 1 + word.Length > maximumCharactersPerLine)
                    {
                        lines.Add(line.ToString());
                        line.Clear();
                    }

                    if (line.Length > 0)
                    {
                        line.Append(' ');
                    }
                    line.Append(word);
                }
                lines.Add(line.ToString());
            }

            // Lines past the maximum are dropped.
            if (lines.Count > maximumLines)
            {
                lines.RemoveRange(maximumLines, lines.Count - maximumLines);
            }

            return string.Join("\n", lines);
        }

        /// <summary>
        /// Wraps text to a pixel width; each newline starts a new paragraph, and a paragraph with
        /// no words gives an empty line.
        /// </summary>
        public static List<string> BreakTextIntoList(string text, SpriteFont font, int rowWidth)
        {
            List<string> lines = new List<string>();
            if (string.IsNullOrEmpty(text))
            {
                return lines;
            }

            foreach (string paragraph in text.Split('\n'))
            {
                string line = string.Empty;
                foreach (string word in paragraph.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string candidate = line.Length == 0 ? word : line + " " + word;

                    // A word that makes the line too wide starts the next one.
                    if (line.Length > 0 && font.MeasureString(candidate).X > rowWidth)
                    {
                        lines.Add(line);
                        line = word;
                    }
                    else
                    {
                        line = candidate;
                    }
                }
                lines.Add(line);
            }

            return lines;
        }

        /// <summary>
        /// Formats an amount of gold for display, with thousands separators (12,345).
        /// </summary>
        public static string GetGoldString(int gold)
        {
            return gold.ToString("N0", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Position at which text is centred in a button drawn at buttonPosition; only the size of
        /// buttonBounds is used. The result is floored to whole pixels.
        /// </summary>
        public static Vector2 GetCenterPositionInButton(SpriteFont font, string text, Vector2 buttonPosition, Rectangle buttonBounds)
        {
            return GetCenterPosition(font.MeasureString(text), buttonPosition, buttonBounds);
        }

        /// <summary>
        /// Position at which something of the given size is centred in bounds placed at position.
        /// </summary>
        private static Vector2 GetCenterPosition(Vector2 size, Vector2 position, Rectangle bounds)
        {
            return new Vector2(
                position.X + (float)Math.Floor((bounds.Width - size.X) / 2),
                position.Y + (float)Math.Floor((bounds.Height - size.Y) / 2));
        }

        #endregion

        #region Drawing Helpers

        /// <summary>
        /// Draws white text centred in a button drawn at position.
        /// </summary>
        public static void DrawCenteredText(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Rectangle bounds)
        {
            DrawCenteredText(spriteBatch, font, text, position, bounds, Color.White, 1f);
        }

        /// <summary>
        /// Draws text centred in a button drawn at position, with a colour and scale.
        /// </summary>
        public static void DrawCenteredText(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Rectangle bounds, Color color, float scale)
        {
            Vector2 textPosition = GetCenterPosition(font.MeasureString(text) * scale, position, bounds);
            spriteBatch.DrawString(font, text, textPosition, color, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Draws white text centred in bounds, shrunk to fit them.
        /// </summary>
        public static void DrawCenteredScaledText(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Rectangle bounds)
        {
            DrawCenteredScaledText(spriteBatch, font, text, position, bounds, Color.White);
        }

        /// <summary>
        /// Draws text centred in bounds, shrunk to fit them, in a colour.
        /// </summary>
        public static void DrawCenteredScaledText(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Rectangle bounds, Color color)
        {
            // Only ever shrinks: text that fits keeps its size.
            Vector2 size = font.MeasureString(text);
            float scale = Math.Min(1f, Math.Min(bounds.Width / size.X, bounds.Height / size.Y));
            DrawCenteredText(spriteBatch, font, text, position, bounds, color, scale);
        }

        /// <summary>
        /// Draws text fitted into a column of maxWidth pixels: wider text is shrunk to the width.
        /// </summary>
        public static void DrawString(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, int maxWidth, Color color)
        {
            float scale = Math.Min(1f, maxWidth / font.MeasureString(text).X);
            spriteBatch.DrawString(font, text, position, color, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Draws text with a border around the glyphs: the text is drawn borderWidth pixels off in
        /// eight directions in the border colour, then on top in its own colour. The border sits a
        /// hair behind layerDepth so that a depth-sorted (BackToFront) batch draws the text over it.
        /// </summary>
        public static void DrawBorderedText(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color color, Color borderColor, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth, int borderWidth)
        {
            for (int x = -1; x <= 1; x++)
            {
                for (int y = -1; y <= 1; y++)
                {
                    if (x == 0 && y == 0)
                    {
                        continue;
                    }

                    Vector2 offset = new Vector2(x * borderWidth, y * borderWidth);
                    spriteBatch.DrawString(font, text, position + offset, borderColor, rotation, origin, scale, effects, Math.Min(1f, layerDepth + borderDepthOffset));
                }
            }

            spriteBatch.DrawString(font, text, position, color, rotation, origin, scale, effects, layerDepth);
        }

        /// <summary>
        /// Draws bordered text kept horizontally between minX and maxX.
        /// </summary>
        public static void DrawBorderedText(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color color, Color borderColor, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth, int borderWidth, int minX, int maxX)
        {
            float textWidth = font.MeasureString(text).X * scale.X;
            position.X = ClampX(position.X, textWidth, minX, maxX);

            DrawBorderedText(spriteBatch, font, text, position, color, borderColor, rotation, origin, scale, effects, layerDepth, borderWidth);
        }

        /// <summary>
        /// Draws bordered text whose lines are each centred on position.X, from position.Y down,
        /// kept horizontally between minX and maxX.
        /// </summary>
        public static void DrawBorderedCenteredText(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color color, float layerDepth, int minX, int maxX)
        {
            Vector2 linePosition = position;
            foreach (string line in text.Split('\n'))
            {
                float lineWidth = font.MeasureString(line).X;
                linePosition.X = ClampX((float)Math.Floor(position.X - lineWidth / 2), lineWidth, minX, maxX);

                DrawBorderedText(spriteBatch, font, line, linePosition, color, Color.Black, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, layerDepth, centeredBorderWidth);

                linePosition.Y += font.LineSpacing;
            }
        }

        /// <summary>
        /// Moves x so that a run of the given width stays between minX and maxX.
        /// </summary>
        private static float ClampX(float x, float width, int minX, int maxX)
        {
            if (x + width > maxX)
            {
                x = maxX - width;
            }
            if (x < minX)
            {
                x = minX;
            }
            return x;
        }

        #endregion
    }
}
