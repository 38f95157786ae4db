using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A skill: its active parts (what can be used) and its effects (what it applies).
    /// </summary>
    public class Skill
    {
        private static Skill[] baseSkills;

        /// <summary>
        /// The skills everyone has: [0] Attack, [1] Defend, [2] Flee, [4] the fallback when nothing
        /// else is usable. Setting them links each one's actives and effects back to it.
        /// </summary>
        public static Skill[] BaseSkills
        {
            get { return baseSkills; }
            set
            {
                baseSkills = value;
                if (baseSkills != null)
                {
                    foreach (Skill skill in baseSkills)
                    {
                        skill.LinkOriginSkill();
                    }
                }
            }
        }

        /// <summary>
        /// The skill's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The skill's description.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string Description { get; set; }

        /// <summary>
        /// Space-separated tags.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string Tags { get; set; }

        /// <summary>
        /// Whether the skill can be used from the skill screen.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public bool UsableOutsideCombat { get; set; }

        /// <summary>
        /// The parts of the skill that can be used.
        /// </summary>
        public List<ActiveSkill> ActiveSkills { get; set; } = new List<ActiveSkill>();

        /// <summary>
        /// The effects the skill can apply.
        /// </summary>
        public List<SkillEffect> SkillEffects { get; set; } = new List<SkillEffect>();

        /// <summary>
        /// Index of the main active skill, -1 for none.
        /// </summary>
        public int MainActive { get; set; }

        /// <summary>
        /// Index of the main passive effect, -1 for none.
        /// </summary>
        public int MainPassive { get; set; }

        /// <summary>
        /// What a generated skill was drawn from; null for fixed skills.
        /// </summary>
        [ContentSerializerIgnore]
        public SkillBasis Basis { get; set; }

        /// <summary>
        /// The skill's level, 0-based.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public int Level { get; set; }

        /// <summary>
        /// The skill space a generated skill came from; null for base and status skills.
        /// </summary>
        [ContentSerializerIgnore]
        public SkillSpace SkillSpace { get; set; }

        /// <summary>
        /// Sets OriginSkill on the skill's actives and effects (content-loaded skills have no back-links).
        /// </summary>
        internal void LinkOriginSkill()
        {
            foreach (ActiveSkill activeSkill in ActiveSkills)
            {
                activeSkill.OriginSkill = this;
            }
            foreach (SkillEffect skillEffect in SkillEffects)
            {
                skillEffect.OriginSkill = this;
            }
        }

        /// <summary>
        /// The main active skill.
        /// </summary>
        public ActiveSkill GetMainActive()
        {
            return ActiveSkills[MainActive];
        }

        /// <summary>
        /// The main passive effect.
        /// </summary>
        public SkillEffect GetMainPassive()
        {
            return SkillEffects[MainPassive];
        }
    }
}
