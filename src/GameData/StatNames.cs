using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// The registry of stat codes (SPD, STR, CHP, ...) and their indexes.
    /// </summary>
    public static class StatNames
    {
        /// <summary>
        /// How many stats there are.
        /// </summary>
        public static int Length
        {
            get { throw new NotImplementedException("[data]"); }
        }

        /// <summary>
        /// The index of a stat code.
        /// </summary>
        public static int GetStatIndex(string stat)
        {
            throw new NotImplementedException("[data]");
        }
    }
}
