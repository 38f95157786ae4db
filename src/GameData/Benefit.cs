using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A bonus equipment can get: a skill space scaled by level and power, with name affixes.
    /// </summary>
    public class Benefit
    {
        /// <summary>
        /// The benefit's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The skill space the benefit's skill is generated from.
        /// </summary>
        public SkillSpace BenefitSpace { get; set; }

        /// <summary>
        /// The curse paired with this benefit, or null.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public Benefit Curse { get; set; }

        /// <summary>
        /// Skill level added per gear level.
        /// </summary>
        public double PerLevel { get; set; }

        /// <summary>
        /// Skill level added per benefit level.
        /// </summary>
        public double PerPower { get; set; }

        /// <summary>
        /// Skill level added per benefit level times gear level.
        /// </summary>
        public double PerPowerLevel { get; set; }

        /// <summary>
        /// Word put before the gear's name.
        /// </summary>
        public string Prefix { get; set; }

        /// <summary>
        /// Words put after the gear's name.
        /// </summary>
        public string Suffix { get; set; }
    }
}
