using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// The heads-up display drawn over the map and combat: party portraits and the action text.
    /// </summary>
    class Hud
    {
        private ScreenManager screenManager;

        /// <summary>
        /// Text describing the current combat action.
        /// </summary>
        public string ActionText { get; set; }

        /// <summary>
        /// Creates the hud for a screen manager.
        /// </summary>
        public Hud(ScreenManager screenManager)
        {
            this.screenManager = screenManager;
        }

        /// <summary>
        /// Loads the hud's textures.
        /// </summary>
        public void LoadContent()
        {
            throw new NotImplementedException("[world]");
        }

        /// <summary>
        /// Draws the hud; begins and ends its own sprite batch.
        /// </summary>
        public void Draw()
        {
            throw new NotImplementedException("[world]");
        }
    }
}
