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
        /// The stat codes, in index order.
        /// </summary>
        private static readonly string[] names =
        {
            "CHP", "MHP", "CMP", "MMP", "CEN", "MEN", "TIM", "SPD", "WPP", "ARP", "ARM", "STR",
            "STA", "DEX", "LCK", "INT", "SPR", "HPR", "MPR", "ACC", "EVA", "CRC", "CRD", "IMM"
        };

        /// <summary>
        /// How many stats there are.
        /// </summary>
        public static int Length
        {
            get { return names.Length; }
        }

        /// <summary>
        /// The index of a stat code, or -1 when it is not one.
        /// </summary>
        public static int GetStatIndex(string stat)
        {
            return Array.IndexOf(names, stat);
        }
    }
}
