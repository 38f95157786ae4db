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

        #region Bounds and Drawing

        /// <summary>
        /// Touch bounds of the entry; must work before the texture is set.
        /// </summary>
        public Rectangle GetBounds()
        {
            throw new NotImplementedException("[screens]");
        }

        /// <summary>
        /// Draws the entry inside an already begun sprite batch.
        /// </summary>
        public void Draw(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            throw new NotImplementedException("[screens]");
        }

        #endregion
    }
}
