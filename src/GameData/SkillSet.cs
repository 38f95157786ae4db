using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// One of a class's skill sets: the skill spaces it draws new skills from and its stat growth.
    /// </summary>
    public class SkillSet
    {
        /// <summary>
        /// A skill space that may only be drawn once one of the spaces it depends on has a skill.
        /// </summary>
        public class SkillDependency
        {
            /// <summary>
            /// Indexes into SkillSpaces; any one of them holding a skill is enough.
            /// </summary>
            public List<int> Dependencies { get; set; } = new List<int>();

            /// <summary>
            /// Index of the dependent skill space, whose weight is zeroed while unmet.
            /// </summary>
            public int SkillNumber { get; set; }
        }

        /// <summary>
        /// The skill set's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Asset names of the skill spaces, loaded into SkillSpaces when first used.
        /// </summary>
        public List<string> SkillSpaceContentNames { get; set; } = new List<string>();

        private List<SkillSpace> skillSpaces;

        /// <summary>
        /// The skill spaces new skills are drawn from; each links back to this set.
        /// </summary>
        [ContentSerializerIgnore]
        public List<SkillSpace> SkillSpaces
        {
            get
            {
                if (skillSpaces == null)
                {
                    skillSpaces = new List<SkillSpace>();
                    foreach (string name in SkillSpaceContentNames)
                    {
                        SkillSpace skillSpace = GearGenerator.ContentManager.Load<SkillSpace>(name);
                        skillSpace.SkillSet = this;
                        skillSpaces.Add(skillSpace);
                    }
                }
                return skillSpaces;
            }
            set { skillSpaces = value; }
        }

        /// <summary>
        /// Base draw weight of each skill space.
        /// </summary>
        public int[] SkillWeights { get; set; }

        /// <summary>
        /// Weight added to each skill space per skill already drawn from it.
        /// </summary>
        public int[] SkillWeightsPerSkill { get; set; }

        /// <summary>
        /// Lowest draw weight of each skill space.
        /// </summary>
        public int[] MinSkillWeights { get; set; }

        /// <summary>
        /// Dependencies between the skill spaces.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<SkillDependency> SkillDependencies { get; set; } = new List<SkillDependency>();

        /// <summary>
        /// How a level in this set raises the basic stats.
        /// </summary>
        public StatLevel StatLevel { get; set; }
    }
}
