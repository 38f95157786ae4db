using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// The game's balance numbers: gear value, level and encounter tuning, monster rewards.
    /// </summary>
    public static class Balance
    {
        /// <summary>
        /// Growth base of the gold value per power.
        /// </summary>
        public static double PER_POWER_EXP
        {
            get { throw new NotImplementedException("[data]"); }
        }

        /// <summary>
        /// Gold value per power at level 0.
        /// </summary>
        public static double POWER_BASE
        {
            get { throw new NotImplementedException("[data]"); }
        }

        /// <summary>
        /// Gold value per power added per level.
        /// </summary>
        public static double POWER_LEVEL
        {
            get { throw new NotImplementedException("[data]"); }
        }

        /// <summary>
        /// Factor on the steps needed for each further level a floor rises.
        /// </summary>
        public static double UNDER_LEVEL_EXP_RATIO
        {
            get { throw new NotImplementedException("[data]"); }
        }

        /// <summary>
        /// Tiles walked before random encounters can start.
        /// </summary>
        public static int MIN_TILES
        {
            get { throw new NotImplementedException("[data]"); }
        }

        /// <summary>
        /// Encounter chance per tile walked.
        /// </summary>
        public static double ENCOUNTER_RATE_RATE
        {
            get { throw new NotImplementedException("[data]"); }
        }

        /// <summary>
        /// Cap on the tiles counted towards the encounter chance.
        /// </summary>
        public static int MAX_ENCOUNTER_RATE
        {
            get { throw new NotImplementedException("[data]"); }
        }

        /// <summary>
        /// Steps of walking worth one level at a level.
        /// </summary>
        public static double StepsPerLevel(int level)
        {
            throw new NotImplementedException("[data]");
        }

        /// <summary>
        /// Base experience of a monster of a level.
        /// </summary>
        public static double MonsterExp(int level)
        {
            throw new NotImplementedException("[data]");
        }

        /// <summary>
        /// Base gold of a monster of a level.
        /// </summary>
        public static double MonsterGold(int level)
        {
            throw new NotImplementedException("[data]");
        }
    }
}
