using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Shows and hands out the experience, gold and gear earned by a combat or a quest.
    /// </summary>
    class RewardsScreen : GameScreen
    {
        /// <summary>
        /// What the rewards were earned by.
        /// </summary>
        public enum RewardScreenMode
        {
            Quest,
            Combat
        }

        #region Fields

        private RewardScreenMode mode;
        private int experience;
        private int gold;
        private List<Gear> gear;

        #endregion

        #region Initialization

        /// <summary>
        /// Creates the screen for the rewards of a combat or quest.
        /// </summary>
        public RewardsScreen(RewardScreenMode mode, int experience, int gold, List<Gear> gear)
        {
            this.mode = mode;
            this.experience = experience;
            this.gold = gold;
            this.gear = gear;
        }

        #endregion

        #region Rewards

        /// <summary>
        /// Gives the rewards to the party; does nothing if they were already given.
        /// </summary>
        public void GiveRewards()
        {
            throw new NotImplementedException("[combat]");
        }

        #endregion

        #region GameScreen Overrides

        /// <summary>
        /// Loads the rewards textures.
        /// </summary>
        public override void LoadContent()
        {
            throw new NotImplementedException("[combat]");
        }

        /// <summary>
        /// Closes the screen, giving the rewards.
        /// </summary>
        public override void HandleInput()
        {
            throw new NotImplementedException("[combat]");
        }

        /// <summary>
        /// Draws the rewards and buttons.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            throw new NotImplementedException("[combat]");
        }

        #endregion
    }
}
