using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A rewrite of skill script lines: lines matching its pattern are replaced while its expressions hold.
    /// </summary>
    public class SkillModifier
    {
        /// <summary>
        /// The modifier's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The target list the modifier applies to.
        /// </summary>
        public string Targets { get; set; }

        /// <summary>
        /// Order among modifiers.
        /// </summary>
        public int Priority { get; set; }

        /// <summary>
        /// The line pattern to match.
        /// </summary>
        public string Pattern { get; set; }

        /// <summary>
        /// Expressions that must all be non-zero.
        /// </summary>
        public List<string> Expressions { get; set; } = new List<string>();

        /// <summary>
        /// The replacement lines.
        /// </summary>
        public List<string> Response { get; set; } = new List<string>();
    }
}
