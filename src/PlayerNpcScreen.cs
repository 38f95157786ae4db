using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Dialogue with a player character on the map who can join the party.
    /// </summary>
    class PlayerNpcScreen : NpcScreen<Player>
    {
        #region Initialization

        /// <summary>
        /// Creates the dialogue for a player character's map entry.
        /// </summary>
        public PlayerNpcScreen(MapEntry<Player> mapEntry)
            : base(mapEntry)
        {
        }

        #endregion

        #region GameScreen Overrides

        /// <summary>
        /// Loads the dialogue textures.
        /// </summary>
        public override void LoadContent()
        {
            throw new NotImplementedException("[world]");
        }

        /// <summary>
        /// Recruits the character or closes the dialogue.
        /// </summary>
        public override void HandleInput()
        {
            throw new NotImplementedException("[world]");
        }

        /// <summary>
        /// Draws the character's dialogue and buttons.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            throw new NotImplementedException("[world]");
        }

        #endregion
    }
}
