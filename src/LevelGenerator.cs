/*
 * Produces one level-up choice per skill set and applies or undoes the chosen one. The choices are
 * reproducible from the character's SkillSeed and the sets picked at earlier levels. AddLevel
 * records the chosen set in LevelingOrder, recalculates stats, and either adds a skill (level 0)
 * or replaces the skill sharing its Basis. RevertLevel needs the oldSkill that AddLevel returned
 * to undo this.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InfiniteCave.GameData;

namespace InfiniteCave
{
	public class LevelGenerator
	{
		/// <summary>
		/// Advances the level of the character based on the description.
		/// </summary>
		/// <param name="levelDescription">A LevelDescription object made with GenerateLevelDescriptions with the current set up.</param>
		/// <param name="fightingCharacter">The object to level-up.</param>
		public static void AddLevel(LevelDescription levelDescription, FightingCharacter fightingCharacter)
		{
			Skill oldSkill;
			AddLevel(levelDescription, fightingCharacter, out oldSkill);
		}

		public static void AddLevel(LevelDescription levelDescription, FightingCharacter fightingCharacter, out Skill oldSkill)
		{
			int setNo;
			// If no skill set matches, setNo ends equal to the array length.
			for (setNo = 0; setNo < fightingCharacter.CharacterClass.SkillSets.Length; setNo++)
				if (fightingCharacter.CharacterClass.SkillSets[setNo].Equals(levelDescription.SkillSet))
					break;

			fightingCharacter.LevelingOrder.AddLevel(setNo);
			fightingCharacter.CalculateBaseStatistics();

			oldSkill = null;
			// A level 0 skill is new and is appended. Otherwise the skill with an equal Basis is
			// swapped out and returned as oldSkill. If none matches, nothing changes and oldSkill
			// stays null.
			if (levelDescription.NewSkill.Level == 0)
			{
				fightingCharacter.Skills.Add(levelDescription.NewSkill);
			}
			else
			{
				for (int i = 0; i < fightingCharacter.Skills.Count; i++)
				{
					if (fightingCharacter.Skills[i].Basis != null && fightingCharacter.Skills[i].Basis.Equals(levelDescription.NewSkill.Basis))
					{
						oldSkill = fightingCharacter.Skills[i];
						fightingCharacter.Skills[i] = levelDescription.NewSkill;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Pass the same description and the oldSkill from the matching AddLevel call.
		/// </summary>
		public static void RevertLevel(LevelDescription levelDescription, FightingCharacter fightingCharacter, Skill oldSkill)
		{
			fightingCharacter.LevelingOrder.RevertLevel();
			fightingCharacter.CalculateBaseStatistics();

			if (levelDescription.NewSkill.Level == 0)
			{
				fightingCharacter.Skills.Remove(levelDescription.NewSkill);
			}
			else
			{
				for (int i = 0; i < fightingCharacter.Skills.Count; i++)
				{
					if (fightingCharacter.Skills[i].Basis != null && fightingCharacter.Skills[i].Basis.Equals(levelDescription.NewSkill.Basis))
					{
						fightingCharacter.Skills[i] = oldSkill;
						break;
					}
				}
			}
		}

		public static List<LevelDescription> GenerateLevelDescriptions(FightingCharacter c)
		{
			int totalSkills;

			List<LevelDescription> result = new List<LevelDescription>();
			// Replays earlier levels: each consumes as many draws as its LevelingOrder value, then
			// reseeds. As a result, past choices shape the current offers, while the offers for a
			// level stay stable.
			Random r = new Random(c.SkillSeed);

			int characterLevel = c.LevelingOrder.Levels.Count + 1;
			var currentSkills = GetCurrentSkills(c, out totalSkills);

			for (int i = 1; i < characterLevel; i++)
			{
				/* advance for the prior levels, so the generated results are the same as when those levels were first generated and 
				 * not the same as the currently requested one. */
				for (int j = 0; j < c.LevelingOrder[i]; j++) 
					r.Next();

				r = new Random(new Random(r.Next()).Next());
			}

			/* Generate the descriptions for this character level.*/
			foreach (SkillSet ss in c.CharacterClass.SkillSets)
			{
				// Each skill set gets its own Random. One draw is discarded, then the stat seed is
				// drawn and then the skill seed, so this order fixes the results.
				Random r2 = new Random(r.Next());
				r2.Next();
				result.Add(new LevelDescription()
				{
					SkillSet = ss,
					StatIncreases = ss.StatLevel.CalculateStatLevel(r2.Next()),
					NewSkill = GenerateNewSkill(ss, r2.Next(), c, currentSkills[ss], characterLevel, totalSkills)
				});
			}

			return result;
		}

		/// <summary>
		/// Skills without a SkillSpace or SkillSet are neither grouped nor counted in total.
		/// </summary>
		private static Dictionary<SkillSet, List<Skill>> GetCurrentSkills(FightingCharacter c, out int total)
		{
			Dictionary<SkillSet, List<Skill>> currentSkills = 
				new Dictionary<SkillSet, List<Skill>>();
			total = 0;
			foreach (SkillSet ss in c.CharacterClass.SkillSets)
				currentSkills.Add(ss, new List<Skill>());

			foreach (Skill skill in c.Skills)
			{
				if (skill.SkillSpace != null && skill.SkillSpace.SkillSet != null)
				{
					currentSkills[skill.SkillSpace.SkillSet].Add(skill);
					total++;
				}
			}
			return currentSkills;
		}

		public static Skill GenerateNewSkill(SkillSet ss, int seed, FightingCharacter c, int previousLevel)
		{
			int total;
			var currentSkills = GetCurrentSkills(c, out total);
			return GenerateNewSkill(ss, seed, c, currentSkills[ss], previousLevel, total);
		}

		public static Skill GenerateNewSkill(SkillSet ss, int seed, FightingCharacter c, List<Skill> skillSetSkills, int previousLevel, int total)
		{
			Random r = new Random(seed);

			// previousLevel 10 gives floor(3.16)-1 = 2, so the access range is 2 to 5. Values
			// below 4 give 0.
			int minAccessLevel = (int)Math.Max(Math.Sqrt(previousLevel), 1) - 1;
			int maxAccessLevel = minAccessLevel + 3;
			int[] levelWeights = new int[skillSetSkills.Count + 1];
			bool maxedSelection = true;
			for (int i = 0; i < skillSetSkills.Count; i++)
			{
				// A skill further below minAccessLevel is more likely to be upgraded: levels 0 and
				// 1 against a minimum of 2 give weights 2 and 1. If all weights are 0, a new skill
				// is forced.
				levelWeights[i] = minAccessLevel - skillSetSkills[i].Level;
				if (levelWeights[i] != 0)
					maxedSelection = false;
			}
			// The last slot, meaning a new skill, gets weight minAccessLevel only while the
			// character has fewer than maxAccessLevel set skills.
			if (total < maxAccessLevel) // add an extra possibility of a new skill.
				levelWeights[skillSetSkills.Count] = minAccessLevel;
			int pick = maxedSelection ? skillSetSkills.Count : GeneratorHelper.WeightedPick(levelWeights, r);
			
			// Picking the extra slot creates a new skill. Any other pick upgrades that existing
			// skill.
			if (pick == skillSetSkills.Count)
			{
				string skillName;
				List<SkillSpace> skillSpaces = new List<SkillSpace>();
				Dictionary<SkillSpace, List<SkillBasis>> skillBases = new Dictionary<SkillSpace, List<SkillBasis>>();
				List<int> weights = new List<int>();
				// record all the previous skillbases in a dictionary.
				for (int i = 0; i < ss.SkillSpaces.Count; i++)
				{
					skillSpaces.Add(ss.SkillSpaces[i]);
					skillBases.Add(ss.SkillSpaces[i], new List<SkillBasis>());
				}
				foreach(Skill s in skillSetSkills)
					skillBases[s.SkillSpace].Add(s.Basis);

				// determine the weights for each spaces.
				for (int i = 0; i < ss.SkillSpaces.Count; i++)
					weights.Add(Math.Max(ss.SkillWeights[i] + ss.SkillWeightsPerSkill[i] * skillBases[ss.SkillSpaces[i]].Count, ss.MinSkillWeights[i]));

				// check if any of the dependencies are met.  If not set the weights to 0
				foreach (SkillSet.SkillDependency sd in ss.SkillDependencies)
				{
					// A dependent space stays eligible only if at least one listed space already
					// holds a skill in this set.
					bool skillAllowed = false;
					foreach (var skillNum in sd.Dependencies)
						if (skillBases.ContainsKey(ss.SkillSpaces[skillNum]) && skillBases[ss.SkillSpaces[skillNum]].Count > 0)
							skillAllowed = true;
					if (!skillAllowed)
						weights[sd.SkillNumber] = 0;
				}

				// while there is a duplicate skill basis (e.g. a skill shared among all skill spaces) get a new one.
				SkillSpace skillSpace;
				SkillBasis basis;
				// Redraws the basis until it is unused in that space. Up to 5 name draws try to
				// avoid a name the character already has. If the name is still a duplicate, it
				// becomes "" and a new space and basis are drawn.
				do
				{
					skillSpace = skillSpaces[GeneratorHelper.WeightedPick(weights, r)];
					// while this particular basis is in the previous bases.
					do
					{
						basis = SkillGenerator.GenerateBasis(skillSpace, r.Next());
					} while (skillBases[skillSpace].Contains(basis));

					if (skillSpace.SkillNameSpaces.Length == 0)
						skillName = skillSpace.Name;
					else
					{
						int iterations = 5;
						do
						{
							skillName = SkillGenerator.GenerateName(basis, skillSpace, r.Next());
							iterations--;
						} while (c.Skills.Where(skill => skill.Name == skillName).GetEnumerator().MoveNext() && iterations != 0);
						if (c.Skills.Where(skill => skill.Name == skillName).GetEnumerator().MoveNext())
							skillName = "";
					}
				} while (skillName == "");


				// Level 0 marks this as new, which makes AddLevel append it.
				return SkillGenerator.GenerateSkill(basis, skillSpace, skillName, 0);
			}
			else
			{
				/* modify the pre-existing skill */
				return SkillGenerator.IncrementLevel(skillSetSkills[pick]);
			}
		}
	}
}
