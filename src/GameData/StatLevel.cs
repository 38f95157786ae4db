using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// The stat growth of a skill set: the stat increases one level in the set gives.
    /// </summary>
    public class StatLevel
    {
        /// <summary>
        /// The stat increases for one level, indexed like BasicStatNames.Names.
        /// </summary>
        public int[] CalculateStatLevel(int seed)
        {
            throw new NotImplementedException("[data]");
        }
    }
}
