using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A reaction of a skill effect: when its prerequisites match a combat event, it runs its response.
    /// </summary>
    public class ResponseEffect
    {
        /// <summary>
        /// The response's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Firing order; lower fires first.
        /// </summary>
        public int Priority { get; set; }

        /// <summary>
        /// Key/value prerequisite lines, optionally negated with "-".
        /// </summary>
        public List<string> PreReqs { get; set; } = new List<string>();

        /// <summary>
        /// The skill to run, e.g. "BaseSkill:'this' ActiveNumber:'0'".
        /// </summary>
        public string Response { get; set; }
    }
}
