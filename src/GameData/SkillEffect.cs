using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// An effect a skill applies: responses, skill modifiers, stat, delta and control effects.
    /// </summary>
    public class SkillEffect
    {
        /// <summary>
        /// The effect every combatant always has.
        /// </summary>
        public static SkillEffect BaseSkillEffect { get; set; }

        /// <summary>
        /// The status-effect skills, keyed by skill name ("Death", ...).
        /// </summary>
        public static Dictionary<string, Skill> NormalStatusEffects { get; } = new Dictionary<string, Skill>();

        /// <summary>
        /// Fills NormalStatusEffects from the loaded status-effect skills, keyed by skill name, and
        /// links each skill's actives and effects back to it.
        /// </summary>
        public static void CreateNormalStatusEffectDictionary(Skill[] statusEffects)
        {
            NormalStatusEffects.Clear();
            foreach (Skill skill in statusEffects)
            {
                // Content-loaded skills have no back-links; responses and "This" lookups need them.
                skill.LinkOriginSkill();
                NormalStatusEffects[skill.Name] = skill;
            }
        }

        /// <summary>
        /// The effect's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Whether the description is shown in battle.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public bool HasBattleDescription { get; set; }

        /// <summary>
        /// The description; may hold $0, $key and $[n] placeholders.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string Description { get; set; }

        /// <summary>
        /// Space-separated tags.
        /// </summary>
        public string Tags { get; set; }

        /// <summary>
        /// Whether durations tick at the speed the combatant had when combat started.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public bool UseOriginalSpeed { get; set; }

        /// <summary>
        /// Reactions to combat events.
        /// </summary>
        public List<ResponseEffect> ResponseEffects { get; set; } = new List<ResponseEffect>();

        /// <summary>
        /// Rewrites of skill script lines.
        /// </summary>
        public List<SkillModifier> SkillModifiers { get; set; } = new List<SkillModifier>();

        /// <summary>
        /// Stat changes.
        /// </summary>
        public List<StatEffect> StatEffects { get; set; } = new List<StatEffect>();

        /// <summary>
        /// Changes applied over time.
        /// </summary>
        public List<DeltaEffect> DeltaEffects { get; set; } = new List<DeltaEffect>();

        /// <summary>
        /// Restrictions on what the affected combatant may do.
        /// </summary>
        public List<ControlEffect> ControlEffects { get; set; } = new List<ControlEffect>();

        /// <summary>
        /// The skill this effect belongs to.
        /// </summary>
        [ContentSerializerIgnore]
        public Skill OriginSkill { get; set; }
    }
}
