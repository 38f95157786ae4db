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
        /// Asset name of the benefit's skill space.
        /// </summary>
        public string BenefitSpaceContentName { get; set; }

        private SkillSpace benefitSpace;

        /// <summary>
        /// The skill space the benefit's skill is generated from.
        /// </summary>
        [ContentSerializerIgnore]
        public SkillSpace BenefitSpace
        {
            get { return LazyContent.Load(ref benefitSpace, BenefitSpaceContentName); }
            set { benefitSpace = value; }
        }

        /// <summary>
        /// Asset name of the paired curse; empty when there is none.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string CurseContentName { get; set; }

        private Benefit curse;

        /// <summary>
        /// The curse paired with this benefit, or null.
        /// </summary>
        [ContentSerializerIgnore]
        public Benefit Curse
        {
            get { return LazyContent.Load(ref curse, CurseContentName); }
            set { curse = value; }
        }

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
