using System;
using System.Collections.Generic;

namespace InfiniteCave {
	class TurnList {
		/// <summary>
		/// TIM fills up by SPD on every tick. A combatant acts when TIM reaches this value, and
		/// acting subtracts it.
		/// </summary>
		public static int DISCRETE_MAX_TIME = 10000;

		List<Combatant> turnList;

		public TurnList(List<Combatant> combatants, int seed) {
			Random r = new Random(seed);
			this.turnList = new List<Combatant>();
			for (int i = 0; i < combatants.Count; i++) {
				combatants[i].CurrentStatus.ResetStats();
				// Start times are random but seeded, so the same seed gives the same opening
				// order.
				combatants[i].CurrentStatus["TIM"] = r.Next(DISCRETE_MAX_TIME);
			}
		}

		//Create a turn list with 20 entries
		public int Update(StatCalculator calc, List<Combatant> combatants) {
			this.turnList = new List<Combatant>();
			int numTurns = -1;

			int[] allTIM = new int[combatants.Count];
			
			for (int i = 0; i < combatants.Count; i++) {
				allTIM[i] = combatants[i].CurrentStatus["TIM"];
			}

			while (this.turnList.Count < 20) {

				//Find how many iterations need to pass until the next turn we're going to take
				int min = int.MaxValue;
				for (int i = 0; i < combatants.Count; i++) {
					// Dead combatants and those with SPD 0 are skipped. Rounding down gives the
					// number of whole ticks until each one is ready, negative once it is past the
					// maximum. If every combatant is skipped, min stays at int.MaxValue.
					if (!combatants[i].IsDeadOrDying && calc[combatants[i], "SPD"] != 0 && min > (int)Math.Floor((double)(DISCRETE_MAX_TIME - allTIM[i])/calc[combatants[i], "SPD"])) {
						min = (int)Math.Floor((double)(DISCRETE_MAX_TIME - allTIM[i])/calc[combatants[i], "SPD"]);
					}
				}
				// No one can act, so no turn is expected (as NextEvent says of no event).
				if (min == int.MaxValue) {
					return int.MaxValue;
				}
				// When some combatant's TIM is already past the maximum, the division is negative.
				// Clamping to -1 makes min+1 zero, so no time passes.
				if (min < -1) {
					min = -1;//This means there's at least one character that's ready to move.
				}

				Combatant nextTarget = null;
				int maxOverTIM = 0;
				//Update all of our timers based on the number of iterations before the next guy can move
				for (int i = 0; i < combatants.Count; i++) {
					if (!combatants[i].IsDeadOrDying) {
						allTIM[i] += calc[combatants[i], "SPD"] * (min + 1);
						// The combatant furthest past the maximum goes next. On a tie, the one
						// with the lower SPD wins.
						if (maxOverTIM < allTIM[i] - DISCRETE_MAX_TIME || (maxOverTIM == allTIM[i] - DISCRETE_MAX_TIME && (nextTarget == null || calc[combatants[i], "SPD"] < calc[nextTarget, "SPD"]))) { //This is the new person with the most over TIM, they go next
							nextTarget = combatants[i];
							maxOverTIM = allTIM[i] - DISCRETE_MAX_TIME;
						}
					}
				}
				
				if (numTurns == -1) {
					// Only the first step is returned: the number of ticks until the current turn
					// begins.
					numTurns = min + 1;
				}

				//Remove their TIM
				allTIM[combatants.IndexOf(nextTarget)] -= DISCRETE_MAX_TIME;

				this.turnList.Add(nextTarget);
			}
			return numTurns;
		}

		public Combatant CurrentTurn() {
			if (this.turnList == null || this.turnList.Count == 0)
				return null;
			return this.turnList[0];
		}
	}
}
