using System;
using System.Collections.Generic;
using System.Linq;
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

        /// <summary>
        /// Equal when drawn from the same skill space with the same fragment counts.
        /// </summary>
        public override bool Equals(object obj)
        {
            SkillBasis other = obj as SkillBasis;
            if (other == null || other.Basis != Basis)
            {
                return false;
            }
            if (Levels == null || other.Levels == null)
            {
                return Levels == other.Levels;
            }
            if (Levels.Length != other.Levels.Length)
            {
                return false;
            }
            for (int i = 0; i < Levels.Length; i++)
            {
                if (!(Levels[i] ?? new List<int>()).SequenceEqual(other.Levels[i] ?? new List<int>()))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A hash that agrees with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = Basis == null ? 0 : Basis.GetHashCode();
            if (Levels != null)
            {
                foreach (List<int> category in Levels)
                {
                    if (category != null)
                    {
                        foreach (int count in category)
                        {
                            hash = unchecked(hash * 31 + count);
                        }
                    }
                }
            }
            return hash;
        }
    }
}
