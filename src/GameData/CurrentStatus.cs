using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A character's live values (CHP, CMP, CEN, TIM, ...) by stat name.
    /// </summary>
    public class CurrentStatus
    {
        /// <summary>
        /// The live values; null means not yet initialised.
        /// </summary>
        public int[] Current { get; set; }

        /// <summary>
        /// An all-zero status that accepts any stat name.
        /// </summary>
        public CurrentStatus()
        {
            throw new NotImplementedException("[data]");
        }

        /// <summary>
        /// A status started from calculated stats, indexed by StatNames.
        /// </summary>
        public CurrentStatus(int[] calculatedStats)
        {
            throw new NotImplementedException("[data]");
        }

        /// <summary>
        /// A copy of another status.
        /// </summary>
        public CurrentStatus(CurrentStatus other)
        {
            throw new NotImplementedException("[data]");
        }

        /// <summary>
        /// A value by stat name.
        /// </summary>
        public int this[string stat]
        {
            get { throw new NotImplementedException("[data]"); }
            set { throw new NotImplementedException("[data]"); }
        }

        /// <summary>
        /// Whether this status holds the stat.
        /// </summary>
        public bool Contains(string stat)
        {
            throw new NotImplementedException("[data]");
        }

        /// <summary>
        /// Resets the values that start over each combat.
        /// </summary>
        public void ResetStats()
        {
            throw new NotImplementedException("[data]");
        }

        /// <summary>
        /// Refreshes the maxima from newly calculated stats.
        /// </summary>
        public void UpdateStats(int[] calculatedStats)
        {
            throw new NotImplementedException("[data]");
        }

        /// <summary>
        /// A value including its fractional part.
        /// </summary>
        public double FullStat(string stat)
        {
            throw new NotImplementedException("[data]");
        }

        /// <summary>
        /// Adds a fractional change and returns the whole-number change applied.
        /// </summary>
        public int AddDouble(string stat, double amount)
        {
            throw new NotImplementedException("[data]");
        }
    }
}
