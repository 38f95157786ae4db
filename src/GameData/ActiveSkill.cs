using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A usable part of a skill: its cost, prerequisites, targets and combat script.
    /// </summary>
    public class ActiveSkill
    {
        /// <summary>
        /// The part's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The part's description.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string Description { get; set; }

        /// <summary>
        /// Text shown while the part is used.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string ActionText { get; set; }

        /// <summary>
        /// Space-separated tags.
        /// </summary>
        public string Tags { get; set; }

        /// <summary>
        /// Cost expression.
        /// </summary>
        public string Cost { get; set; }

        /// <summary>
        /// Expressions that must all be non-zero for the part to be usable.
        /// </summary>
        public List<string> Prerequisite { get; set; } = new List<string>();

        /// <summary>
        /// One criterion expression per target slot.
        /// </summary>
        public List<string> TargetTypes { get; set; } = new List<string>();

        /// <summary>
        /// The combat script lines.
        /// </summary>
        public List<string> SkillScript { get; set; } = new List<string>();

        /// <summary>
        /// The skill this part belongs to.
        /// </summary>
        [ContentSerializerIgnore]
        public Skill OriginSkill { get; set; }
    }
}
