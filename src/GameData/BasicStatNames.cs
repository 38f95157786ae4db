using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// The registry of the basic stat codes that levels raise and base statistics hold.
    /// </summary>
    public static class BasicStatNames
    {
        /// <summary>
        /// The basic stat codes, in base-statistics order.
        /// </summary>
        public static string[] Names { get; } =
        {
            "MHP", "MMP", "MEN", "SPD", "STR", "STA", "DEX", "LCK", "INT", "SPR"
        };
    }
}
