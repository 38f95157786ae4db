using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Inn where the party rests for gold to restore health and magic.
    /// </summary>
    class InnScreen : GameScreen
    {
        #region Fields

        private Inn inn;

        #endregion

        #region Initialization

        /// <summary>
        /// Creates the screen for an inn.
        /// </summary>
        public InnScreen(Inn inn)
        {
            this.inn = inn;
        }

        #endregion

        #region GameScreen Overrides

        /// <summary>
        /// Loads the inn textures.
        /// </summary>
        public override void LoadContent()
        {
            throw new NotImplementedException("[world]");
        }

        /// <summary>
        /// Rests the party or leaves the inn.
        /// </summary>
        public override void HandleInput()
        {
            throw new NotImplementedException("[world]");
        }

        /// <summary>
        /// Draws the inn, its charge and buttons.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            throw new NotImplementedException("[world]");
        }

        #endregion
    }
}
