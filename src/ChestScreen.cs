using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Shows a chest's gold and gear and lets the party take them.
    /// </summary>
    class ChestScreen : GameScreen
    {
        #region Fields

        private MapEntry<Chest> chestEntry;

        #endregion

        #region Initialization

        /// <summary>
        /// Creates the screen for a chest on the map.
        /// </summary>
        public ChestScreen(MapEntry<Chest> chestEntry)
        {
            this.chestEntry = chestEntry;
        }

        #endregion

        #region GameScreen Overrides

        /// <summary>
        /// Loads the chest textures and generates the chest's contents if needed.
        /// </summary>
        public override void LoadContent()
        {
            throw new NotImplementedException("[world]");
        }

        /// <summary>
        /// Takes gold or gear, or closes the chest.
        /// </summary>
        public override void HandleInput()
        {
            throw new NotImplementedException("[world]");
        }

        /// <summary>
        /// Draws the chest's contents and buttons.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            throw new NotImplementedException("[world]");
        }

        #endregion
    }
}
