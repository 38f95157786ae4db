using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// An enemy, generated from a monster type and race.
    /// </summary>
    public class Monster : FightingCharacter
    {
        /// <summary>
        /// The type the monster was generated from.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public MonsterType Type { get; set; }

        /// <summary>
        /// Index into the type's race arrays.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public int Race { get; set; }

        /// <summary>
        /// Base experience reward.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public int expAmount;

        /// <summary>
        /// Base gold reward.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public int goldAmount;

        /// <summary>
        /// The experience given for defeating the monster: expAmount.
        /// </summary>
        public int CalculateExperienceReward(Random random)
        {
            return expAmount;
        }

        /// <summary>
        /// The gold given for defeating the monster: goldAmount, give or take a fifth.
        /// </summary>
        public int CalculateGoldReward(Random random)
        {
            return (int)Math.Round(goldAmount * (0.8 + 0.4 * random.NextDouble()));
        }

        /// <summary>
        /// The gear dropped when the monster is defeated: each droppable piece of its equipment
        /// with chance Balance.GEAR_DROP_CHANCE.
        /// </summary>
        public IEnumerable<Gear> CalculateGearDrop(Random random)
        {
            List<Gear> drops = new List<Gear>();
            foreach (Equipment equipment in EquippedEquipment)
            {
                if (random.NextDouble() < Balance.GEAR_DROP_CHANCE && equipment.IsDroppable)
                {
                    drops.Add(equipment);
                }
            }
            return drops;
        }

        /// <summary>
        /// Gives CombatSprite the standard combat animations it lacks, each one row of the sheet
        /// (FramesPerRow frames): row 1 "Idle" (looping), 2 "Walk" (looping), 3 "Attack", 4 "Hit",
        /// 5 "Die". It works on its own copy of the sprite, so the monster type's shared sprite
        /// keeps its animations and this monster keeps its own Chroma.
        /// </summary>
        public void AddStandardCharacterCombatAnimations()
        {
            if (CombatSprite == null)
            {
                return;
            }
            CombatSprite = (AnimatingSprite)CombatSprite.Clone();
            string[] names = { "Idle", "Walk", "Attack", "Hit", "Die" };
            int[] intervals = { 150, 100, 100, 150, 150 };
            int frames = Math.Max(CombatSprite.FramesPerRow, 1);
            for (int row = 0; row < names.Length; row++)
            {
                if (!CombatSprite.Animations.Exists(animation => animation.Name == names[row]))
                {
                    CombatSprite.AddAnimation(new Animation(names[row], row * frames + 1, (row + 1) * frames, intervals[row], row < 2));
                }
            }
        }

        /// <summary>
        /// Generated monsters (those with a Type) get Balance.MONSTER_STAT_SCALE of every base
        /// statistic except SPD.
        /// </summary>
        protected override void AdjustBaseStatistics(int[] stats)
        {
            if (Type == null)
            {
                return;
            }
            for (int i = 0; i < stats.Length; i++)
            {
                if (BasicStatNames.Names[i] != "SPD")
                {
                    stats[i] = (int)Math.Round(stats[i] * Balance.MONSTER_STAT_SCALE);
                }
            }
        }
    }
}
