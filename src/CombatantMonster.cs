/*
 * Represents a monster in combat. It exposes the Monster as its fighting character and keeps its
 * own state, its own copy of the monster's sprite and an AI. Changing State plays the matching
 * animation. A Dead state also zeroes the current hit points. One constructor builds a seeded
 * random AI and binds it to this combatant. The other takes a ready-made AI.
 */
using System;

using Microsoft.Xna.Framework;

using InfiniteCave.GameData;

namespace InfiniteCave
{
	/// <summary>
	/// CombatantMonster: the combat version of the monster, part of a monster group.  
	/// </summary>
	class CombatantMonster: Combatant
	{
		private Monster monster;
		public Monster Monster
		{
            get { return this.monster; }
		}

        public override FightingCharacter Character
        {
            get { return this.monster; }
        }
		
		/// <summary>
		/// The state lives on this combatant rather than on the Monster, so each monster in a group
		/// animates on its own.
		/// </summary>
		private GameData.Character.CharacterState state;
		public override InfiniteCave.GameData.Character.CharacterState State
		{
			get
			{
				return this.state;
			}
			set
			{
				// Setting the current value again returns early, so a running animation is not
				// restarted.
				if (value == this.state)
				{
					return;
				}
				
				this.state = value;
				switch (this.state)
				{
                    // Normal plays "Idle", Hit plays "Hit" and Dead sets "CHP" to 0 and plays
                    // "Die". Waiting, Readying and Casting leave the animation as it is.
                    case InfiniteCave.GameData.Character.CharacterState.Normal: this.CombatSprite.PlayAnimation("Idle"); break;
                    case InfiniteCave.GameData.Character.CharacterState.Waiting: break;
                    case InfiniteCave.GameData.Character.CharacterState.Readying: break;
                    case InfiniteCave.GameData.Character.CharacterState.Casting: break;
                    case InfiniteCave.GameData.Character.CharacterState.Hit: this.CombatSprite.PlayAnimation("Hit"); break;
                    case InfiniteCave.GameData.Character.CharacterState.Dead: this.CurrentStatus["CHP"] = 0; this.CombatSprite.PlayAnimation("Die"); break;
				}
			}
		}
		
        private AnimatingSprite combatSprite;
		public override AnimatingSprite CombatSprite
		{
            get { return this.combatSprite; }
		}

        private ArtificialIntelligence artificialIntelligence;
        public ArtificialIntelligence ArtificialIntelligence
        {
            get { return this.artificialIntelligence; }
        }
		
		public CombatantMonster(Monster monster, int seed)
		{
			if (monster == null)
				throw new ArgumentNullException("monster");
			
			this.monster = monster;
			if (monster.CombatSprite != null)
			{
                // A clone of the monster's sprite is kept, so this combatant's animations do not
                // drive the shared monster sprite.
                this.combatSprite = monster.CombatSprite.Clone() as AnimatingSprite;
                this.CombatSprite.PlayAnimation("Idle");
			}
			this.State = GameData.Character.CharacterState.Normal;
            // The seed fixes the random AI's choices, so the same seed gives the same sequence.
            this.artificialIntelligence = new RandomArtificialIntelligence(seed);
            // The AI gets a back-reference to the combatant it acts for.
            this.artificialIntelligence.Combatant = this;
		}

        public CombatantMonster(Monster monster, ArtificialIntelligence ai)
        {
            if (monster == null)
                throw new ArgumentNullException("monster");

            this.monster = monster;
            if (monster.CombatSprite != null)
            {
                this.combatSprite = monster.CombatSprite.Clone() as AnimatingSprite;
                this.CombatSprite.PlayAnimation("Idle");
            }
            this.State = GameData.Character.CharacterState.Normal;
            // The supplied AI is stored as given; its Combatant is not set here.
            this.artificialIntelligence = ai;
        }

        /// <summary>
        /// Adds no monster-specific per-frame work to the base update.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
	}
}
