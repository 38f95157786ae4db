using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Lists the local save slots to save into or load from.
    /// </summary>
    class SaveLoadScreen : GameScreen
    {
        /// <summary>
        /// Whether the screen saves into a slot or loads from one.
        /// </summary>
        public enum SaveLoadScreenMode
        {
            Save,
            Load
        }

        #region GameScreen Overrides

        /// <summary>
        /// Loads the save list textures and lays out the slots.
        /// </summary>
        public override void LoadContent()
        {
            throw new NotImplementedException("[world]");
        }

        /// <summary>
        /// Selects, saves, loads or deletes a slot.
        /// </summary>
        public override void HandleInput()
        {
            throw new NotImplementedException("[world]");
        }

        /// <summary>
        /// Draws the save slots and buttons.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            throw new NotImplementedException("[world]");
        }

        #endregion
    }
}
