using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// The skill set chosen at each level a character has gained.
    /// </summary>
    public class LevelingOrder
    {
        /// <summary>
        /// Skill-set index per level gained, oldest first.
        /// </summary>
        public List<int> Levels { get; set; } = new List<int>();

        /// <summary>
        /// The skill-set index chosen at a level gained, counting from 1.
        /// </summary>
        public int this[int level]
        {
            get { return Levels[level - 1]; }
        }

        /// <summary>
        /// Records a level gained in a skill set.
        /// </summary>
        public void AddLevel(int skillSetIndex)
        {
            Levels.Add(skillSetIndex);
        }

        /// <summary>
        /// Removes the last level gained.
        /// </summary>
        public void RevertLevel()
        {
            Levels.RemoveAt(Levels.Count - 1);
        }

        /// <summary>
        /// How many levels were gained in a skill set.
        /// </summary>
        public int GetSkillSetLevels(int skillSetIndex)
        {
            return Levels.Count(level => level == skillSetIndex);
        }
    }
}
