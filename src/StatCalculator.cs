/*
 * Works out each combatant's effective stats and resistances by applying battle effects on top of
 * base statistics, and answers the lookup strings that expressions use. RecalculateStats builds or
 * fetches the effect list, resets every CalculatedStats from base statistics, then applies stat
 * effects one priority level at a time before writing the results to combatant or character
 * status. The string indexer is passed as `this` into Calculator.EvaluateExpression and reads
 * currentCombatant, currentBattleEffect and currentCombatSkill, so those must be set first.
 * Combatants must be registered with AddCombatant before ResetDeltas or RecalculateStats, since
 * both walk the registered keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    public class StatCalculator
    {
		/// <summary>
		/// Key enumeration order defines the Combatants list, so it also fixes the indexes used by
		/// "c&lt;n&gt;" targets, NUM and the per-priority arrays in RecalculateStats.
		/// </summary>
		Dictionary<Combatant, CalculatedStats> AllCalculatedStats;

		/// <summary>
		/// Null means the next RecalculateStats rebuilds the list from passives; '#' lookups index
		/// into it by position.
		/// </summary>
		List<BattleEffect> allSkillEffects;

		public List<BattleEffect> AllSkillEffects { get => allSkillEffects; set => allSkillEffects = value; }

		public void ClearSkillEffects()
		{
			// After this, '#' lookups fail until RecalculateStats runs and rebuilds the list.
			allSkillEffects = null;
		}

		/// <summary>
		/// Read by '^' lookups; only ResetDeltas fills it here, so a '^' lookup before a reset or
		/// for an unregistered combatant throws.
		/// </summary>
		public Dictionary<Combatant, CurrentStatus> StatDeltas;
		public Dictionary<Combatant, int> NumCHPDeltas;

		public void ResetDeltas()
		{
			StatDeltas = new Dictionary<Combatant, CurrentStatus>();
			NumCHPDeltas = new Dictionary<Combatant, int>();
			foreach (Combatant c in AllCalculatedStats.Keys)
			{
				StatDeltas.Add(c, new CurrentStatus());
				NumCHPDeltas.Add(c, 0);
			}
		}

		/// <summary>
		/// Builds a fresh list on every call, so repeated lookups each pay a copy of the keys.
		/// </summary>
		public List<Combatant> Combatants => AllCalculatedStats.Keys.ToList();

		BattleEffect currentBattleEffect;
		CombatSkill currentCombatSkill;
		Combatant currentCombatant;
		private bool _isCombat;

		public StatCalculator()
		{
			AllCalculatedStats = new Dictionary<Combatant, CalculatedStats>();
		}

		/// <summary>
		/// A value in the combatant's live status wins over the calculated stat; an unregistered
		/// combatant throws KeyNotFoundException.
		/// </summary>
		public int this[Combatant c, string statName]
		{
			get
			{
				if (c.CurrentStatus != null && c.CurrentStatus.Contains(statName))
				{
					return c.CurrentStatus[statName];
				}

				return AllCalculatedStats[c].CurrentStats[StatNames.GetStatIndex(statName)];
			}
		}

		/// <summary>
		/// Looks up by the wrapped character and leaves currentCombatant set to the first match.
		/// statName goes to the string indexer unchanged, so it must be a full lookup string with
		/// its leading type character, such as a bracketed stat name. Returns -1 when no combatant
		/// wraps the character, and the double result is truncated to int.
		/// </summary>
		public int this[Character c, string statName]
		{
			get
			{
				foreach(Combatant cs in AllCalculatedStats.Keys)
				{
					if(cs.Character == c)
					{
						currentCombatant = cs;
						return (int)this[statName];
					}
				}
				return -1;
			}
		}

		public BattleEffect CurrentBattleEffect
		{
			get => currentBattleEffect;
			// Setting either current property clears the other, so GetTarget can treat a non-null
			// effect as the active context and fall back to the skill.
			set
			{
				currentCombatSkill = null;
				currentBattleEffect = value;
			}
		}
		public CombatSkill CurrentCombatSkill
		{
			get => currentCombatSkill;
			set
			{
				currentBattleEffect = null;
				currentCombatSkill = value;
			}
		}
		public Combatant CurrentCombatant { get => currentCombatant; set => currentCombatant = value; }

		/// <summary>
		/// Resolution order: "Self" gives the effect's Source or the skill's User, "All..." gives
		/// null, "c2" gives Combatants[2], "Main..." needs a current battle effect, and anything
		/// else is parsed as a group index, so "1" gives Targets[1][0]. A non-numeric remainder
		/// makes int.Parse throw.
		/// </summary>
		public Combatant GetTarget(string s)
		{
			if (s.Equals("Self"))
			{
				return (currentBattleEffect != null) ? currentBattleEffect.Source : currentCombatSkill.User;
			}
			if (s.StartsWith("All"))
			{
				return null;
			}
			if (s.StartsWith("c"))
			{
				return Combatants[int.Parse(s.Substring(1))];
			}
			if (s.StartsWith("Main"))
			{
				return currentBattleEffect.MainTarget;
			}
			List<List<Combatant>> Targets = ((currentBattleEffect != null) ? currentBattleEffect.Targets : currentCombatSkill.Targets);
			return Targets[int.Parse(s)][0];
		}

		public double this[string lookup]
		{
			get
			{
				string varName;
				Combatant target;
				
				string[] splitName;
				if (lookup.Contains(':'))
				{
					// The first and last characters are delimiters. With a colon, for example
					// "[c1:SPD]", target is Combatants[1] and varName is "SPD"; parts after a
					// second colon are ignored.
					splitName = lookup.Substring(1, lookup.Length - 2).Split(':');
					target = GetTarget(splitName[0]);
					varName = splitName[1];
				}
				else
				{
					varName = lookup.Substring(1, lookup.Length - 2);
					target = currentCombatant;
				}
				switch (lookup[0])
				{
					case '[':
						if (varName == "NUM")
						{
							// A null target, such as from "All", gives -1 here.
							return Combatants.IndexOf(target);
						}
						if (varName == "CMBT")
						{
							// Reflects the flag passed to the most recent RecalculateStats.
							return _isCombat ? 1 : 0;
						}
						if (varName == "PTY")
						{
							return target.RightTeam ? 1 : 0;
						}
						if (varName == "LVL")
						{
							return target.Character.CharacterLevel;
						}
						// Order matters: the live status is checked before resistances and
						// calculated stats, so a status entry shadows a calculated value of the
						// same name.
						if (target.CurrentStatus != null && target.CurrentStatus.Contains(varName))
						{
							return target.CurrentStatus[varName];
						}
						if (DamageType.GetDamageTypeIndex(varName) != -1)
						{
							return AllCalculatedStats[target].Resistances[DamageType.GetDamageTypeIndex(varName)];
						}
						return AllCalculatedStats[target].CurrentStats[StatNames.GetStatIndex(varName)];
					case '^':
						return StatDeltas[target][varName];
					// Sums the resistances of the type's damage roots and floors the total at 0;
					// roots at 10 and -25 give -15, which returns 0.
					case '{':
					{
						int dam = 0;
						foreach (string damRoot in DamageType.GetDamageRoots(varName))
						{
							dam += AllCalculatedStats[target].Resistances[DamageType.GetDamageTypeIndex(damRoot)];
						}
						return Math.Max(dam, 0);
					}
					// varName is "name|field|source". The name part is a list position, a "tag^"
					// tag match, "This", or an effect name with spaces removed. Tag and name
					// matches must target the lookup's target, and a source, if given, must also
					// match. The first match wins.
					case '#':
					{
						BattleEffect bE = null;
						string[] split = varName.Split('|');
						string numOrTag = split[0];
						Combatant source = null;
						if (split.Length > 2)
						{
							source = GetTarget(split[2]);
						}
						if (int.TryParse(numOrTag, out var result))
						{
							bE = allSkillEffects[result];
						}
						else if (numOrTag.StartsWith("tag^"))
						{
							string tag = numOrTag.Substring("tag^".Length);
							foreach (BattleEffect candidate in allSkillEffects)
							{
								if (candidate.MainTarget == target && SkillCalculator.MatchTags(tag, candidate.Tags))
								{
									if (source == null || candidate.Source == source)
									{
										bE = candidate;
										break;
									}
								}
							}
						}
						else if (numOrTag == "This")
						{
							bE = CurrentBattleEffect;
						}
						else
						{
							foreach (BattleEffect candidate in allSkillEffects)
							{
								if (candidate.MainTarget == target && candidate.Name.Replace(" ", "") == numOrTag)
								{
									if (source == null || candidate.Source == source)
									{
										bE = candidate;
										break;
									}
								}
							}
						}
						// With no field, the result is only presence, 1 or 0. With a field and no
						// matching effect, bE is null and the access throws.
						if (split.Length > 1)
						{
							if (split[1] == "Duration")
							{
								return bE.Duration;
							}
							if (split[1] == "Main")
							{
								return Combatants.IndexOf(bE.MainTarget);
							}
							return bE.LookupValues[split[1]];
						}
						return (bE != null) ? 1 : 0;
					}
				}
				// Reached for any leading character other than '[', '^', '{' or '#'.
				throw new Exception("lookup string " + lookup + " not recognized");
			}
		}

		public void AddCombatant(Combatant c)
		{
			// Dictionary.Add throws on a duplicate combatant; the new entry stays empty until
			// RecalculateStats clears it from base statistics.
			AllCalculatedStats.Add(c, new CalculatedStats());
		}

		public void RecalculateStats(bool inCombat)
		{
			_isCombat = inCombat;
			// A null list is rebuilt from the base combat effect plus each combatant's equipment
			// and skill passives and a death effect. Otherwise, in combat the list comes from
			// CombatEngine, and out of combat the existing list is reused.
			if (allSkillEffects == null)
			{
				allSkillEffects = new List<BattleEffect>();
				allSkillEffects.Add(BattleEffect.BaseCombatEffect);
				foreach (Combatant combatant in AllCalculatedStats.Keys)
				{
					// Sets the combatant's flag, while the death effect below checks the
					// character's own flag.
					if (combatant.Character.CurrentStatus != null && combatant.Character.CurrentStatus["CHP"] == 0)
					{
						combatant.IsDeadOrDying = true;
					}

					foreach (Equipment e in combatant.Character.EquippedEquipment)
					{
						// A MainPassive of -1 means the item or skill has no passive to add.
						if (e.ItemSkill.MainPassive != -1)
						{
							BattleEffect equipBattleEffect = new BattleEffect
							{
								BaseEffect = e.ItemSkill.GetMainPassive(),
								Duration = -1,
								MainTarget = combatant,
								Name = e.Name,
								Tags = e.ItemSkill.GetMainPassive().Tags,
								SourceSkill = e.ItemSkill
							};
							allSkillEffects.Add(equipBattleEffect);
						}
					}
					foreach (Skill k in combatant.Character.Skills)
					{
						if (k.MainPassive != -1)
						{
							BattleEffect battleEffect = new BattleEffect
							{
								BaseEffect = k.GetMainPassive(),
								Duration = -1,
								LookupValues = new Dictionary<string, double>(),
								MainTarget = combatant,
								Source = combatant,
								SourceSkill = k,
								Name = k.GetMainPassive().Name,
								Tags = k.GetMainPassive().Tags,
								Targets = new List<List<Combatant>>()
							};
							allSkillEffects.Add(battleEffect);
						}
					}

					if (combatant.Character.IsDeadOrDying)
					{
						BattleEffect deathEffect = new BattleEffect
						{
							BaseEffect = SkillEffect.NormalStatusEffects["Death"].GetMainPassive(),
							Duration = -1,
							LookupValues = new Dictionary<string, double>(),
							MainTarget = combatant,
							Source = combatant,
							SourceSkill = null,
							Name = SkillEffect.NormalStatusEffects["Death"].GetMainPassive().Name,
							Tags = SkillEffect.NormalStatusEffects["Death"].GetMainPassive().Tags,
							Targets = new List<List<Combatant>>()
						};
						allSkillEffects.Add(deathEffect);
					}
				}
			}
			else if (inCombat)
			{
				allSkillEffects = CombatEngine.GetBattleEffects();
			}

			foreach (Combatant c in AllCalculatedStats.Keys)
			{
				// Restarting from base statistics each call keeps effects from stacking across
				// recalculations.
				AllCalculatedStats[c].ClearStats(c.Character.GetBaseStatistics());
				// Both statuses must exist before effects run, because lookups read
				// target.CurrentStatus during evaluation.
				if (c.Character.CurrentStatus == null || c.Character.CurrentStatus.Current == null)
				{
					c.Character.CurrentStatus = new CurrentStatus(AllCalculatedStats[c].CurrentStats);
				}
                if (c.CurrentStatus == null || c.CurrentStatus.Current == null)
                {
					c.CurrentStatus = new CurrentStatus(AllCalculatedStats[c].CurrentStats);
				}
			}

			// Collects each distinct priority in ascending order, so priorities 3, 1, 3, 2 become
			// 1, 2, 3.
			List<int> priorityList = new List<int>();
			foreach (BattleEffect battleEffect in AllSkillEffects)
			{
				foreach (StatEffect statEffect in battleEffect.BaseEffect.StatEffects)
				{
					priorityList.Add(statEffect.Priority);
				}
			}
			priorityList.Sort();
			int previous = -1;
			for (int i = 0; i < priorityList.Count; i++)
			{
				if (priorityList[i] == previous)
				{
					priorityList.RemoveAt(i);
					i--;
				}
				else
				{
					previous = priorityList[i];
				}
			}
			// Each pass reads the previous pass's values from cs and writes into copies, then
			// commits them together. Effects at one priority all see the same starting values,
			// while later priorities build on earlier ones. ATK 100 with +10 at priority 1 and
			// +10% at priority 2 gives 110, then 110 + 11 = 121.
			foreach (int thisPriority in priorityList)
			{
				// Rows are filled in key order and committed in Values order, which Dictionary
				// keeps matched.
				int[][] newStats = new int[AllCalculatedStats.Count][];
				int[][] newResistances = new int[AllCalculatedStats.Count][];
				int j = 0;
				foreach (Combatant c in AllCalculatedStats.Keys)
				{
					CalculatedStats cs = AllCalculatedStats[c];
					newStats[j] = new int[StatNames.Length];
					for (int l = 0; l < StatNames.Length; l++)
					{
						newStats[j][l] = cs.CurrentStats[l];
					}
					newResistances[j] = new int[DamageType.Length];
					for (int l = 0; l < DamageType.Length; l++)
					{
						newResistances[j][l] = cs.Resistances[l];
					}
					foreach (BattleEffect bE in AllSkillEffects)
					{
						// Assigning the field leaves currentCombatSkill untouched; GetTarget uses
						// this effect because it is non-null.
						currentBattleEffect = bE;
						foreach (StatEffect statEffect in bE.BaseEffect.StatEffects)
						{
							// Target selection is worked out from the effect holder's point of
							// view. The loop below then switches to the affected combatant, so bare
							// lookups in the expression read the receiver's stats.
							currentCombatant = bE.MainTarget;
							if (statEffect.Priority == thisPriority && bE.GetTargets(statEffect.Targets, inCombat).Contains(c))
							{
								foreach (string effect in statEffect.Effects)
								{
									currentCombatant = c;
									// Effect strings put '[' for a stat or '{' for a resistance at
									// position 0, a three-letter code at positions 1 to 3, '%' at
									// position 6 for percent changes, and the expression from
									// position 8. The result is truncated to int, and a percent
									// change uses the pre-pass value: a stat of 200 at 15% adds
									// 200 * 15 / 100 = 30.
									int change = (int)Calculator.EvaluateExpression(effect.Substring(8), this);
									if (effect[0] == '[')
									{
										if (effect[6] == '%')
										{
											change = cs.CurrentStats[StatNames.GetStatIndex(effect.Substring(1, 3))] * change / 100;
										}
										newStats[j][StatNames.GetStatIndex(effect.Substring(1, 3))] += change;
									}
									else if (effect[0] == '{')
									{
										if (effect[6] == '%')
										{
											change = cs.Resistances[DamageType.GetDamageTypeIndex(effect.Substring(1, 3))] * change / 100;
										}
										newResistances[j][DamageType.GetDamageTypeIndex(effect.Substring(1, 3))] += change;
									}
								}
							}
						}
					}
					j++;
				}
				j = 0;
				foreach (CalculatedStats calculatedStats in AllCalculatedStats.Values)
				{
					calculatedStats.CurrentStats = newStats[j];
					calculatedStats.Resistances = newResistances[j];
					j++;
				}
			}
			// In combat the results go to the combatant's status; outside combat they go to the
			// character's status.
			foreach (Combatant c in AllCalculatedStats.Keys)
			{
				if (inCombat)
				{
					if (c.CurrentStatus == null || c.CurrentStatus.Current == null)
					{
						c.CurrentStatus = new CurrentStatus(AllCalculatedStats[c].CurrentStats);
					}
					else
					{
						c.CurrentStatus.UpdateStats(AllCalculatedStats[c].CurrentStats);
					}
				}
				else if (c.Character.CurrentStatus == null || c.Character.CurrentStatus.Current == null)
				{
					c.Character.CurrentStatus = new CurrentStatus(AllCalculatedStats[c].CurrentStats);
				}
				else
				{
					c.Character.CurrentStatus.UpdateStats(AllCalculatedStats[c].CurrentStats);
				}
			}
			// Negative values are clamped to 0 in CalculatedStats only after the status updates
			// above have run.
			foreach (CalculatedStats calculatedStats in AllCalculatedStats.Values)
			{
				for (int m = 0; m < calculatedStats.CurrentStats.Length; m++)
				{
					calculatedStats.CurrentStats[m] = ((calculatedStats.CurrentStats[m] >= 0) ? calculatedStats.CurrentStats[m] : 0);
				}
			}
		}
	}
}
