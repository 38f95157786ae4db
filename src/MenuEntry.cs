using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// One entry of a MenuScreen: a labelled plank that raises Selected when chosen.
    /// </summary>
    class MenuEntry
    {
        #region Fields

        /// <summary>
        /// The sound cue played when an entry is chosen.
        /// </summary>
        private const string selectSound = "Continue";

        /// <summary>
        /// Tint of a plank that is not selected.
        /// </summary>
        private static readonly Color unselectedPlankColor = new Color(190, 190, 190);

        #endregion

        #region Properties

        /// <summary>
        /// The entry's label.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Text shown while the entry is highlighted.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Font of the label.
        /// </summary>
        public SpriteFont Font { get; set; }

        /// <summary>
        /// Where the entry is drawn.
        /// </summary>
        public Vector2 Position { get; set; }

        /// <summary>
        /// The plank texture behind the label.
        /// </summary>
        public Texture2D Texture { get; set; }

        /// <summary>
        /// Scale of the label text.
        /// </summary>
        public float Scalar { get; set; } = 1f;

        /// <summary>
        /// Whether the select sound plays after the Selected handlers have run.
        /// </summary>
        public bool PlaySoundAfter { get; set; }

        #endregion

        #region Events

        /// <summary>
        /// Raised when the entry is chosen.
        /// </summary>
        public event EventHandler<EventArgs> Selected;

        #endregion

        #region Initialization

        /// <summary>
        /// Creates an entry with a label.
        /// </summary>
        public MenuEntry(string text)
        {
            Text = text;
        }

        #endregion

        #region Selection

        /// <summary>
        /// Raises Selected; the menu plays the select sound before the handlers, or after them
        /// when PlaySoundAfter is set.
        /// </summary>
        internal void OnSelectEntry()
        {
            if (!PlaySoundAfter)
            {
                AudioManager.PlayCue(selectSound);
            }

            if (Selected != null)
            {
                Selected(this, EventArgs.Empty);
            }

            if (PlaySoundAfter)
            {
                AudioManager.PlayCue(selectSound);
            }
        }

        #endregion

        #region Bounds and Drawing

        /// <summary>
        /// Touch bounds of the entry: the plank texture at Position, or, before the texture is
        /// set, the label's size at Position.
        /// </summary>
        public Rectangle GetBounds()
        {
            if (Texture != null)
            {
                return new Rectangle((int)Position.X, (int)Position.Y, Texture.Width, Texture.Height);
            }

            Vector2 size = (Font != null && !string.IsNullOrEmpty(Text)) ? Font.MeasureString(Text) * Scalar : Vector2.Zero;
            return new Rectangle((int)Position.X, (int)Position.Y, (int)size.X, (int)size.Y);
        }

        /// <summary>
        /// Draws the entry inside an already begun sprite batch: the plank, and the label centred
        /// on it, highlighted when selected. Both fade with the screen's transition.
        /// </summary>
        public void Draw(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            SpriteBatch spriteBatch = screen.ScreenManager.SpriteBatch;
            float alpha = screen.TransitionAlpha;

            Rectangle bounds = GetBounds();
            if (Texture != null)
            {
                // The planks not selected are slightly darkened.
                Color plankColor = isSelected ? Color.White : unselectedPlankColor;
                spriteBatch.Draw(Texture, Position, plankColor * alpha);
            }

            if (Font != null && !string.IsNullOrEmpty(Text))
            {
                Color textColor = isSelected ? Fonts.HighlightColor : Fonts.TitleColor;
                Fonts.DrawCenteredText(spriteBatch, Font, Text, Position, new Rectangle(0, 0, bounds.Width, bounds.Height), textColor * alpha, Scalar);
            }
        }

        #endregion
    }
}
