using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// The screen that runs a game session: the map, combat and hud.
    /// </summary>
    class GameplayScreen : GameScreen
    {
        #region Input Boxes

        /// <summary>
        /// Rebuilds the movement and hud touch boxes after the control mode changed.
        /// </summary>
        public void UpdateInputBoxes()
        {
            throw new NotImplementedException("[world]");
        }

        #endregion

        #region GameScreen Overrides

        /// <summary>
        /// Starts or loads the session.
        /// </summary>
        public override void LoadContent()
        {
            throw new NotImplementedException("[world]");
        }

        /// <summary>
        /// Opens the main menu on request.
        /// </summary>
        public override void HandleInput()
        {
            throw new NotImplementedException("[world]");
        }

        /// <summary>
        /// Updates the session while the screen has the focus.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            throw new NotImplementedException("[world]");
        }

        /// <summary>
        /// Draws the session.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            throw new NotImplementedException("[world]");
        }

        #endregion
    }
}
