using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// The title menu, also opened over a running game as the pause menu.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        #region GameScreen Overrides

        /// <summary>
        /// Loads the menu textures and lays out the entries.
        /// </summary>
        public override void LoadContent()
        {
            throw new NotImplementedException("[screens]");
        }

        /// <summary>
        /// Handles the menu entries and the back button.
        /// </summary>
        public override void HandleInput()
        {
            throw new NotImplementedException("[screens]");
        }

        /// <summary>
        /// Draws the background, the entries and the selected entry's description.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            throw new NotImplementedException("[screens]");
        }

        #endregion
    }
}
