using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// The stat growth of a skill set: the stat increases one level in the set gives. Both
    /// arrays are indexed like BasicStatNames.Names; a missing array or entry counts as 0.
    /// </summary>
    public class StatLevel
    {
        /// <summary>
        /// The fixed increase of each basic stat per level.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public int[] Increases { get; set; }

        /// <summary>
        /// The most that is added at random (0 up to this, inclusive) to each increase.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public int[] RandomIncreases { get; set; }

        /// <summary>
        /// The stat increases for one level, indexed like BasicStatNames.Names; the same seed
        /// gives the same increases.
        /// </summary>
        public int[] CalculateStatLevel(int seed)
        {
            Random random = new Random(seed);
            int[] result = new int[BasicStatNames.Names.Length];
            for (int i = 0; i < result.Length; i++)
            {
                if (Increases != null && i < Increases.Length)
                {
                    result[i] += Increases[i];
                }
                // Every stat draws, so each stat's roll stays the same whatever the others hold.
                int extra = RandomIncreases != null && i < RandomIncreases.Length ? RandomIncreases[i] : 0;
                result[i] += random.Next(Math.Max(extra, 0) + 1);
            }
            return result;
        }
    }
}
