using InfiniteCave.GameData;
using System.Linq;

namespace InfiniteCave
{
    /// <summary>
    /// Represents a state changed that can trigger skill reactions in battle.
    /// </summary>
    public class ReactiveEffect
    {
        /// <summary>
        /// COMBAT_START is built with no combatant, so handlers of that type must not rely on
        /// combatant.
        /// </summary>
        public enum ReactiveType
        {
            /// <summary>
            /// Any effect that is triggered when a combatants turn starts. For things like healing and damage over time, or timed events.
            /// </summary>
            ON_TURN,

            /// <summary>
            /// Any effect that is triggered after a combatants turn.
            /// </summary>
            AFTER_TURN,

            /// <summary>
            /// Any effect that is called whenever an effect is being applied to a combatant.
            /// In this case, the triggering effect is the effect being applied.
            /// </summary>
            APPLY,

            /// <summary>
            /// Called whenever a battle effect is removed from a combatant.
            /// </summary>
            DISPEL,

            /// <summary>
            /// Any effect that is triggered when a combatants health, energy, or focus changes.
            /// </summary>
            DELTA,

            ON_SKILL,

            COMBAT_START
        }

        public ReactiveType type;
        public Combatant combatant;
        public CombatSkill sourceSkill;
        public BattleEffect appliedEffect;
        public DamageType damageType;
        public string stat;
        public int amount;

        /// <summary>
        /// Each factory fills only the members its ReactiveType uses. The rest keep their defaults,
        /// null or 0, so handlers should read only the members that match the type.
        /// </summary>
        public static ReactiveEffect OnTurn(Combatant c)
        {
            return new ReactiveEffect()
            {
                type = ReactiveType.ON_TURN,
                combatant = c
            };
        }

        public static ReactiveEffect AfterTurn(Combatant c)
        {
            return new ReactiveEffect()
            {
                type = ReactiveType.AFTER_TURN,
                combatant = c
            };
        }

        /// <summary>
        /// The combatant is the one receiving the effect, and appliedEffect is the effect being
        /// applied that triggers the reaction.
        /// </summary>
        public static ReactiveEffect Apply(Combatant target, CombatSkill source, BattleEffect effect)
        {
            return new ReactiveEffect()
            {
                type = ReactiveType.APPLY,
                combatant = target,
                sourceSkill = source,
                appliedEffect = effect
            };
        }

        /// <summary>
        /// The combatant is the one losing the effect, and appliedEffect is the effect being
        /// removed.
        /// </summary>
        public static ReactiveEffect Dispel(Combatant target, CombatSkill source, BattleEffect effect)
        {
            return new ReactiveEffect()
            {
                type = ReactiveType.DISPEL,
                combatant = target,
                sourceSkill = source,
                appliedEffect = effect
            };
        }

        /// <summary>
        /// Stat names which value changed and amount holds the change passed by the caller. The
        /// damage type and source skill are also recorded for handlers that filter on them.
        /// </summary>
        public static ReactiveEffect Delta(Combatant target, CombatSkill source, DamageType damage, string affected, int delta)
        {
            return new ReactiveEffect()
            {
                type = ReactiveType.DELTA,
                combatant = target,
                sourceSkill = source,
                damageType = damage,
                stat = affected,
                amount = delta
            };
        }

        /// <summary>
        /// The combatant here is the user of the skill, not its target.
        /// </summary>
        public static ReactiveEffect OnSkill(Combatant user, CombatSkill source)
        {
            return new ReactiveEffect()
            {
                type = ReactiveType.ON_SKILL,
                combatant = user,
                sourceSkill = source
            };
        }

        /// <summary>
        /// This type has no combatant or skill, because it describes the whole battle rather than
        /// one participant.
        /// </summary>
        public static ReactiveEffect CombatStart()
        {
            return new ReactiveEffect()
            {
                type = ReactiveType.COMBAT_START
            };
        }
    }
}
