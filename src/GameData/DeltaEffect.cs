using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A change a skill effect applies over time, at a rate, as "[XXX] expr" lines.
    /// </summary>
    public class DeltaEffect
    {
        /// <summary>
        /// The delta effect's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The target list the changes apply to.
        /// </summary>
        public string Targets { get; set; }

        /// <summary>
        /// Rate expression.
        /// </summary>
        public string Rate { get; set; }

        /// <summary>
        /// The change lines.
        /// </summary>
        public List<string> Script { get; set; } = new List<string>();
    }
}
