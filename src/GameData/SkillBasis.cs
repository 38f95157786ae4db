using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// What a generated skill was drawn from: its skill space and the fragment counts per category.
    /// </summary>
    public class SkillBasis
    {
        /// <summary>
        /// The skill space the skill was drawn from.
        /// </summary>
        public SkillSpace Basis { get; set; }

        /// <summary>
        /// How many times each fragment was drawn, per category.
        /// </summary>
        public List<int>[] Levels { get; set; }
    }
}
