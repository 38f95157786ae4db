using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Store where the party buys and sells gear.
    /// </summary>
    class StoreScreen : GameScreen
    {
        #region Fields

        private Store store;

        #endregion

        #region Initialization

        /// <summary>
        /// Creates the screen for a store.
        /// </summary>
        public StoreScreen(Store store)
        {
            this.store = store;
        }

        #endregion

        #region GameScreen Overrides

        /// <summary>
        /// Loads the store textures.
        /// </summary>
        public override void LoadContent()
        {
            throw new NotImplementedException("[world]");
        }

        /// <summary>
        /// Buys or sells gear, or leaves the store.
        /// </summary>
        public override void HandleInput()
        {
            throw new NotImplementedException("[world]");
        }

        /// <summary>
        /// Draws the store's categories, gear and buttons.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            throw new NotImplementedException("[world]");
        }

        #endregion
    }
}
