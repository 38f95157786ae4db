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
        #region GameScreen Overrides

        /// <summary>
        /// Loads the credits textures and lays out the text.
        /// </summary>
        public override void LoadContent()
        {
            throw new NotImplementedException("[screens]");
        }

        /// <summary>
        /// Closes the screen on Back.
        /// </summary>
        public override void HandleInput()
        {
            throw new NotImplementedException("[screens]");
        }

        /// <summary>
        /// Draws the credits text and the back button.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            throw new NotImplementedException("[screens]");
        }

        #endregion
    }
}
