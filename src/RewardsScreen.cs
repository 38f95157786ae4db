using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// TODO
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
    }
}
