using System;
using System.Collections.Generic;

namespace InfiniteCave
{
	public class GeneratorHelper
	{
		/// <summary>
		/// Pick a random index based on the weightings provided in the array weights
		/// </summary>
		/// <param name="weights"> a list of the weights.</param>
		/// <returns>Returns the index of one of the weights.  A random weightIndex
		/// will be chosen and index returned will have a probability of weights[index] / sum(weights[i]), 
		/// where the sum is over i = [0, weights.Length)</returns>
		public static int WeightedPick(int[] weights, Random r)
		{
			// A total of 0 makes r.Next return 0 and the last index is chosen; negative totals
			// throw.
			int total = 0;
			foreach (int i in weights)
				total += i;
			int pick = r.Next(total);
			int result;
			// The last index takes whatever remains, so the loop stops one short of the end.
			for (result = 0; result < weights.Length - 1; result++)
			{
				if (pick < weights[result])
					return result;
				pick -= weights[result];
			}
			return result;
		}

		/// <summary>
		/// Pick a random index based on the weightings provided in the array weights
		/// </summary>
		/// <param name="weights"> a list of the weights.</param>
		/// <returns>Returns the index of one of the weights.  A random weightIndex
		/// will be chosen and index returned will have a probability of weights[index] / sum(weights[i]), 
		/// where the sum is over i = [0, weights.Length)</returns>
		public static int WeightedPick(List<int> weights, Random r)
		{
			int total = 0;
			foreach (int i in weights)
				total += i;
			int pick = r.Next(total);
			int result;
			for (result = 0; result < weights.Count - 1; result++)
			{
				if (pick < weights[result])
					return result;
				pick -= weights[result];
			}
			return result;
		}

		/// <summary>
		/// Counts how many of the given number of trials succeed with the given chance; zero or
		/// fewer trials give 0.
		/// </summary>
		public static int Binomial(int trials, double prob, Random r)
		{
			int successes = 0;
			for (int i = 0; i < trials; i++)
				if (r.NextDouble() < prob)
					successes++;
			return successes;
		}
	}
}
