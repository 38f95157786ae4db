/*
 * Wraps a Player for battle. State and combat sprite are read from and written to the Player
 * itself, so they outlast the fight. The current status is built from the player's status. Every
 * player combatant is placed on the right team.
 */
using System;

using Microsoft.Xna.Framework;

using InfiniteCave.GameData;

namespace InfiniteCave
{
	/// <summary>
	/// Holds a player during battle, as well as the combat sprite of that player.
	/// </summary>
	class CombatantPlayer : Combatant
	{
		private Player player;
		public Player Player
		{
			get { return this.player; }
		}

        public override FightingCharacter Character
        {
            get { return this.player; }
        }
		
		public override GameData.Character.CharacterState State
		{
			get
			{
                return this.player.State;
			}
			set
			{
                this.player.State = value;
			}
		}

        public override AnimatingSprite CombatSprite
        {
            get { return this.player.CombatSprite; }
        }
		
		public CombatantPlayer(Player player)
		{
			if (player == null)
				throw new ArgumentNullException("player");
			this.player = player;
			
			// Combat changes go to this CurrentStatus instance, built with the CurrentStatus
			// constructor from the player's status.
			this.CurrentStatus = new CurrentStatus(this.player.CurrentStatus);
			
			// A dead or dying player starts already at the end of the "Die" animation. Anyone else
			// is set to Normal and idles.
			if (this.IsDeadOrDying)
			{
				this.CombatSprite.PlayAnimation("Die");
				this.CombatSprite.AdvanceToEnd();
			}
			else
			{
				this.State = GameData.Character.CharacterState.Normal;
				this.CombatSprite.PlayAnimation("Idle");
			}
			this.RightTeam = true;
		}

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
	}
}
