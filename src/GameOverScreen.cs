using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;
using System.Threading;

namespace InfiniteCave
{
    /// <summary>
    /// Shown when the party loses a combat, while the autosave thread writes the pre-combat state.
    /// </summary>
    class GameOverScreen : GameScreen
    {
        #region Fields

        private Thread saveThread;

        #endregion

        #region Initialization

        /// <summary>
        /// Creates the screen with the autosave thread it waits for.
        /// </summary>
        public GameOverScreen(Thread saveThread)
        {
            this.saveThread = saveThread;
        }

        #endregion

        #region GameScreen Overrides

        /// <summary>
        /// Loads the game over textures.
        /// </summary>
        public override void LoadContent()
        {
            throw new NotImplementedException("[combat]");
        }

        /// <summary>
        /// Once the save is done, retries from the autosave or returns to the main menu.
        /// </summary>
        public override void HandleInput()
        {
            throw new NotImplementedException("[combat]");
        }

        /// <summary>
        /// Draws the game over screen and buttons.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            throw new NotImplementedException("[combat]");
        }

        #endregion
    }
}
