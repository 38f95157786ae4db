using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A character class: its name, whether it casts spells, and its three skill sets.
    /// </summary>
    public class CharacterClass
    {
        /// <summary>
        /// The class name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// True for spell casters (Spell/MP), false for skill users (Skill/EN).
        /// </summary>
        public bool MagicUser { get; set; }

        /// <summary>
        /// The skill sets a level can be taken in.
        /// </summary>
        public SkillSet[] SkillSets { get; set; }

        /// <summary>
        /// The basic stats at level 1, indexed like BasicStatNames.Names; null uses Balance.BASE_STATISTICS.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public int[] BaseStatistics { get; set; }
    }
}
