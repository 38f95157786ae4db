using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A restriction a skill effect puts on what its targets may do or whom they may target.
    /// </summary>
    public class ControlEffect
    {
        /// <summary>
        /// The control effect's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The target list the restriction applies to.
        /// </summary>
        public string Targets { get; set; }

        /// <summary>
        /// Expression over $target that allowed targets meet; "" for none.
        /// </summary>
        public string TargetRestriction { get; set; }

        /// <summary>
        /// Tags the usable skills must have ("A !B"); "" for none.
        /// </summary>
        public string SkillTagRestriction { get; set; }

        /// <summary>
        /// Whether a random AI takes over.
        /// </summary>
        public bool Randomize { get; set; }
    }
}
