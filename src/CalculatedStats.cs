using InfiniteCave.GameData;

namespace InfiniteCave
{
	/// <summary>
	/// Stats are indexed by StatNames position and resistances by DamageType position.
	/// </summary>
	public class CalculatedStats
	{
		private int[] currentStats;
		public int[] CurrentStats
		{
			get { return this.currentStats; }
			set { this.currentStats = value; }
		}

		private int[] resistances;
		public int[] Resistances
		{
			get { return this.resistances; }
			set { this.resistances = value; }
		}
		
        /// <summary>
        /// Construct so that stats arrays have enough space to hold all of the values.
        /// </summary>
		public CalculatedStats()
		{
            this.currentStats = new int[StatNames.Length];
            this.resistances = new int[DamageType.Length];
		}
		
        /// <summary>
        /// Clear the current stats by setting them all to 0, then fill in the base values of the supplied array.
        /// </summary>
        /// <param name="basicStats">The array to use to fill in the stats.</param>
        public void ClearStats(int[] basicStats)
        {
            // New arrays reset every stat and resistance to 0. Arrays fetched earlier through the
            // properties keep their old values.
            this.currentStats = new int[StatNames.Length];
            this.resistances = new int[DamageType.Length];

            for (int c = 0; c < basicStats.Length; c++)
            {
                // basicStats[c] goes to the slot named by BasicStatNames.Names[c]. Stats outside
                // that list stay 0.
                this.currentStats[StatNames.GetStatIndex(BasicStatNames.Names[c])] = basicStats[c];
            }
        }
	}
}
