using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Shows a player's weapon and armour slots and opens the swap list for a slot.
    /// </summary>
    class EquipmentScreen : GameScreen
    {
        #region Fields

        private Player player;

        #endregion

        #region Initialization

        /// <summary>
        /// Creates the screen for a player's equipment.
        /// </summary>
        public EquipmentScreen(Player player)
        {
            this.player = player;
        }

        #endregion

        #region GameScreen Overrides

        /// <summary>
        /// Loads the equipment textures.
        /// </summary>
        public override void LoadContent()
        {
            throw new NotImplementedException("[party]");
        }

        /// <summary>
        /// Opens the swap list for the chosen slot, or closes the screen.
        /// </summary>
        public override void HandleInput()
        {
            throw new NotImplementedException("[party]");
        }

        /// <summary>
        /// Draws the equipment slots and buttons.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            throw new NotImplementedException("[party]");
        }

        #endregion
    }
}
