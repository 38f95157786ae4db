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
        /// The experience given for defeating the monster.
        /// </summary>
        public int CalculateExperienceReward(Random random)
        {
            throw new NotImplementedException("[data]");
        }

        /// <summary>
        /// The gold given for defeating the monster.
        /// </summary>
        public int CalculateGoldReward(Random random)
        {
            throw new NotImplementedException("[data]");
        }

        /// <summary>
        /// The gear dropped when the monster is defeated.
        /// </summary>
        public IEnumerable<Gear> CalculateGearDrop(Random random)
        {
            throw new NotImplementedException("[data]");
        }

        /// <summary>
        /// Adds the standard combat animations (Idle, Walk, Hit, Die, ...) to CombatSprite.
        /// </summary>
        public void AddStandardCharacterCombatAnimations()
        {
            throw new NotImplementedException("[data]");
        }
    }
}
