using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Picks the party member(s) a skill is used on outside combat and applies it.
    /// </summary>
    class PlayerSelectionScreen : GameScreen
    {
        #region Fields

        private Skill skill;
        private Combatant user;

        #endregion

        #region Initialization

        /// <summary>
        /// Creates the screen for a skill and the combatant using it.
        /// </summary>
        public PlayerSelectionScreen(Skill skill, Combatant user)
        {
            this.skill = skill;
            this.user = user;
        }

        #endregion

        #region GameScreen Overrides

        /// <summary>
        /// Loads the selection textures.
        /// </summary>
        public override void LoadContent()
        {
            throw new NotImplementedException("[party]");
        }

        /// <summary>
        /// Chooses the target and applies the skill, or closes the screen.
        /// </summary>
        public override void HandleInput()
        {
            throw new NotImplementedException("[party]");
        }

        /// <summary>
        /// Draws the party members and buttons.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            throw new NotImplementedException("[party]");
        }

        #endregion
    }
}
