/*
 * Holds one candidate level-up for a character: the skill set it belongs to, per-stat increases
 * indexed in parallel with BasicStatNames.Names, and the skill it grants. GetStatIncreases turns
 * the nonzero increases into a short text summary.
 */
using System;
using System.Collections.Generic;
using InfiniteCave.GameData;

namespace InfiniteCave
{
	public class LevelDescription
	{
		public SkillSet SkillSet { get; set; }

		public int[] StatIncreases { get; set; }

		public Skill NewSkill { get; set; }

		private class StatEntry
		{
			public int statIndex;
			public int amount;

			public StatEntry(int statIndex, int amount)
			{
				this.statIndex = statIndex;
				this.amount = amount;
			}
		}

		/// <summary>
		/// Orders entries by larger amount first, breaking ties by lower stat index.
		/// </summary>
		private static int CompareStatEntry(StatEntry first, StatEntry second)
		{
			if (first.amount == second.amount)
				return first.statIndex - second.statIndex;
			return second.amount - first.amount;
		}

		/// <summary>
		/// Lists up to max nonzero increases as "Name: amount", joined by commas. Negative amounts
		/// are included. When more entries exist than max, "..." is appended.
		/// </summary>
		public string GetStatIncreases(int max)
		{
			List<StatEntry> entries = new List<StatEntry>();
			for (int i = 0; i < BasicStatNames.Names.Length; i++)
				if (this.StatIncreases[i] != 0)
					entries.Add(new StatEntry(i, this.StatIncreases[i]));
			entries.Sort(CompareStatEntry);

			int numDone = 0;
			string result = "";
			for (int i = 0; numDone < max && numDone < entries.Count; i++)
			{
				if (entries[i].amount != 0)
				{
					if (numDone == 0)
						result += BasicStatNames.Names[entries[i].statIndex] + ": " + entries[i].amount;
					else
						result += ", " + BasicStatNames.Names[entries[i].statIndex] + ": " + entries[i].amount;
					numDone++;
				}
			}
			if (entries.Count > max)
				result += "...";
			return result;
		}
	}
}
