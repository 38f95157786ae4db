using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// The game's balance numbers: gear value, level and encounter tuning, monster rewards,
    /// experience and the stats of characters.
    /// </summary>
    public static class Balance
    {
        /// <summary>
        /// Growth base of the gold value per power.
        /// </summary>
        public static double PER_POWER_EXP
        {
            get { return 1.2; }
        }

        /// <summary>
        /// Gold value per power at level 0.
        /// </summary>
        public static double POWER_BASE
        {
            get { return 20; }
        }

        /// <summary>
        /// Gold value per power added per level.
        /// </summary>
        public static double POWER_LEVEL
        {
            get { return 5; }
        }

        /// <summary>
        /// Factor on the steps needed for each further level a floor rises.
        /// </summary>
        public static double UNDER_LEVEL_EXP_RATIO
        {
            get { return 2; }
        }

        /// <summary>
        /// Tiles walked before random encounters can start.
        /// </summary>
        public static int MIN_TILES
        {
            get { return 8; }
        }

        /// <summary>
        /// Encounter chance per tile walked, per tile walked so far.
        /// </summary>
        public static double ENCOUNTER_RATE_RATE
        {
            get { return 0.002; }
        }

        /// <summary>
        /// Cap on the tiles counted towards the encounter chance.
        /// </summary>
        public static int MAX_ENCOUNTER_RATE
        {
            get { return 40; }
        }

        /// <summary>
        /// Base statistics (indexed like BasicStatNames.Names) of a class that names none.
        /// </summary>
        public static int[] BASE_STATISTICS
        {
            get { return new int[] { 50, 20, 20, 100, 8, 8, 8, 5, 8, 8 }; }
        }

        /// <summary>
        /// Factor on the base statistics (all but SPD) of generated monsters, so a party of four
        /// beats the three to six monsters of its own level that a fight brings.
        /// </summary>
        public static double MONSTER_STAT_SCALE
        {
            get { return 0.5; }
        }

        /// <summary>
        /// Chance that a defeated monster drops each piece of its equipment.
        /// </summary>
        public static double GEAR_DROP_CHANCE
        {
            get { return 0.15; }
        }

        /// <summary>
        /// Steps of walking worth one level at a level.
        /// </summary>
        public static double StepsPerLevel(int level)
        {
            return 120 + 10 * level;
        }

        /// <summary>
        /// Base experience of a monster of a level (MonsterGenerator gives four times this).
        /// </summary>
        public static double MonsterExp(int level)
        {
            return 5 * level;
        }

        /// <summary>
        /// Base gold of a monster of a level (MonsterGenerator gives a sixtieth of this).
        /// </summary>
        public static double MonsterGold(int level)
        {
            return 300 * level;
        }

        /// <summary>
        /// Total experience a player needs to reach a level: 0 for level 1, 400 for 2, 1200 for 3.
        /// </summary>
        public static int ExperienceForLevel(int level)
        {
            return 200 * (level - 1) * level;
        }
    }
}
