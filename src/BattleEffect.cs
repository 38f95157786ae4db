/*
 * Holds one in-battle instance of a skill effect: its name, tags, duration, source, main target,
 * numeric lookup values and the SkillEffect it is based on. Numbered target groups in Targets,
 * together with the CombatEngine and its stat calculator, let GetTargets turn a target-list string
 * into a list of combatants. GetTargetLocations turns that list into "c<n>" identifiers.
 * GetBattleDescription fills the "$" placeholders in the base effect's description from the same
 * groups, lookups and combatants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

using InfiniteCave.GameData;

namespace InfiniteCave
{
	/// <summary>
	/// Holds information about in-battle effects.
	/// </summary>
	public class BattleEffect
	{
		private string name;
		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		private string tags;
		public string Tags
		{
			get { return this.tags; }
			set { this.tags = value; }
		}
		
        private Combatant mainTarget;
		public Combatant MainTarget
		{
			get { return this.mainTarget; }
			set { this.mainTarget = value; }
		}

		private double duration;
		public double Duration
		{
			get { return this.duration; }
			set { this.duration = value; }
		}

        private Combatant source;
		public Combatant Source
		{
			get { return this.source; }
			set { this.source = value; }
		}

        private Skill sourceSkill;
		public Skill SourceSkill
		{
			get { return this.sourceSkill; }
			set { this.sourceSkill = value; }
		}

		/// <summary>
		/// Named numbers; each key also acts as a "$key" placeholder in GetBattleDescription.
		/// </summary>
		private Dictionary<string, double> lookupValues;
		public Dictionary<string, double> LookupValues
		{
			get { return this.lookupValues; }
			set { this.lookupValues = value; }
		}
		
		private SkillEffect baseEffect;
		public SkillEffect BaseEffect
		{
			get { return this.baseEffect; }
			set { this.baseEffect = value; }
		}
		
		/// <summary>
		/// Each inner list is one target group, addressed by its index from target-list strings and
		/// from "$&lt;index&gt;" description placeholders.
		/// </summary>
		private List<List<Combatant>> targets;
		public List<List<Combatant>> Targets
		{
			get { return this.targets; }
			set { this.targets = value; }
		}

		/// <summary>
		/// Starts with an empty group list, so numeric target lists fail until groups are added.
		/// </summary>
		public BattleEffect()
		{
			this.targets = new List<List<Combatant>>();
		}
		
		/// <summary>
		/// Chooses combat or out-of-combat rules from CombatEngine.IsActive.
		/// </summary>
		public List<Combatant> GetTargets(string targetList)
		{
			return this.GetTargets(targetList, CombatEngine.IsActive);
		}
		
		public List<Combatant> GetTargets(string targetList, bool inCombat)
		{
			List<Combatant> targets = new List<Combatant>();
			
			// "All" gives players then monsters in combat; outside combat it gives the session
			// party's combatants, or an empty list when there is no session.
			if (targetList.Equals("All"))
			{
				if (inCombat)
				{
					targets.AddRange(CombatEngine.Players.ToArray());
					targets.AddRange(CombatEngine.Monsters.ToArray());
				}
				else if (Session.singleton != null)
				{
					targets.AddRange(Session.Party.Combatants);
				}
				return targets;
			}
			else if (targetList.Equals("Party"))
			{
				// "Party" reads CombatEngine.Players whatever the inCombat flag says.
				targets.AddRange(CombatEngine.Players.ToArray());
				return targets;
			}
			else if (targetList.Equals("Main"))
			{
				targets.Add(this.mainTarget);
				return targets;
			}
			else if (targetList.Equals("Source"))
			{
				targets.Add(this.source);
				return targets;
			}
			else if (targetList.StartsWith("TargetType:"))
			{
				// The expression is evaluated once per stat-calculator combatant, with "$target"
				// replaced by "c" plus its index (combatant 2 makes it "c2"); any nonzero result
				// selects that combatant.
				string targetExpression = targetList.Substring("TargetType:".Length).TrimStart();
				for (int c = 0; c < CombatEngine.StatCalculator.Combatants.Count; c++)
				{
					if (Calculator.EvaluateExpression(targetExpression.Replace("$target", "c" + c), CombatEngine.StatCalculator) != 0)
					{
						targets.Add(CombatEngine.StatCalculator.Combatants[c]);
					}
				}
				return targets;
			}
			else
			{
				// Any other string is a comma-separated list of group indices: "0,2" joins groups
				// 0 and 2 in that order. A non-numeric entry makes int.Parse throw, and an index
				// past the group count throws when the list is read.
				string[] targetLocations = targetList.Split(',');
                foreach (string location in targetLocations)
				{
					targets.AddRange(this.targets[int.Parse(location)]);
				}
			}
			
			return targets;
		}
		
		/// <summary>
		/// Joins the resolved targets' engine locations as "c&lt;n&gt;" with commas: targets at 0
		/// and 3 give "c0,c3", and no targets give "".
		/// </summary>
		public string GetTargetLocations(string targetList)
		{
			string targetLocations = "";
			
			// The flag puts commas only between entries, never before the first.
			bool first = true;
			foreach (Combatant target in this.GetTargets(targetList))
			{
				if (first)
				{
					first = false;
				}
				else
				{
					targetLocations += ",";
				}
				targetLocations += "c" + CombatEngine.GetCombatantLocation(target);
			}
			
			return targetLocations;
		}
		
		public string GetBattleDescription()
		{
			// Text without '$' has no placeholders and is returned unchanged.
			if (!this.baseEffect.Description.Contains('$'))
			{
				return this.baseEffect.Description;
			}
			else
			{
				string fullDescription = this.baseEffect.Description;
				
				// Three replacement passes run in turn: "$<group>" becomes the first combatant's
				// name in that group, then "$<key>" becomes the lookup value, then "$[<n>]"
				// becomes the name of calculator combatant n.
				for (int c = 0; c < this.targets.Count; c++)
				{
					fullDescription = fullDescription.Replace("$" + c, this.targets[c][0].Name);
				}
				
				foreach (string key in this.lookupValues.Keys)
				{
                    // Invariant culture keeps '.' as the decimal separator whatever the machine's
                    // locale.
                    fullDescription = fullDescription.Replace("$" + key, this.lookupValues[key].ToString(CultureInfo.InvariantCulture));
				}

                for (int c = 0; c < CombatEngine.StatCalculator.Combatants.Count; c++)
                {
                    fullDescription = fullDescription.Replace("$[" + c + "]", CombatEngine.StatCalculator.Combatants[c].Name);
                }
				
				return fullDescription;
			}
		}
		
		/// <summary>
		/// The base combat effect, holding the base effects that take place in combat that will be modified by in-battle effects. 
		/// </summary>
		public static BattleEffect BaseCombatEffect = new BattleEffect()
		{ 
			name = "Base Combat Effect",
			tags = "",
			mainTarget = null,
			duration = -1,
			source = null,
			sourceSkill = null,
			lookupValues = null,
			baseEffect = SkillEffect.BaseSkillEffect,
			targets = null
		};
	}
}
