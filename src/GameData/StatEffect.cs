using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// Stat changes a skill effect makes, as "[XXX] +=expr" or "{XXX} %=expr" lines.
    /// </summary>
    public class StatEffect
    {
        /// <summary>
        /// The stat effect's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Pass order; lower is applied first.
        /// </summary>
        public int Priority { get; set; }

        /// <summary>
        /// The target list the changes apply to.
        /// </summary>
        public string Targets { get; set; }

        /// <summary>
        /// The change lines.
        /// </summary>
        public List<string> Effects { get; set; } = new List<string>();
    }
}
