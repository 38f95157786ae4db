using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A character's live values (CHP, CMP, CEN, TIM) with the maxima (MHP, MMP, MEN) they are
    /// kept within; or, made with no arguments, a zeroed accumulator for any stat name.
    /// </summary>
    public class CurrentStatus
    {
        /// <summary>
        /// The live stats, in the order of Current.
        /// </summary>
        private static readonly string[] liveNames = { "CHP", "CMP", "CEN", "TIM" };

        /// <summary>
        /// The maximum of each live stat; null means it has none.
        /// </summary>
        private static readonly string[] maximumNames = { "MHP", "MMP", "MEN", null };

        /// <summary>
        /// The maxima, in the order of liveNames.
        /// </summary>
        private int[] maxima = new int[liveNames.Length];

        /// <summary>
        /// Values of any other stat name (the accumulator's values, or a script's extra stats).
        /// </summary>
        private Dictionary<string, int> others = new Dictionary<string, int>();

        /// <summary>
        /// The fractions AddDouble has not yet applied, by stat name.
        /// </summary>
        private Dictionary<string, double> fractions = new Dictionary<string, double>();

        /// <summary>
        /// True while nothing has written a live value since the status was made from calculated
        /// stats: the live values then follow their maxima, so a new character starts full even
        /// when equipment raises the maxima after the status was made.
        /// </summary>
        private bool followsMaxima;

        /// <summary>
        /// The live values CHP, CMP, CEN, TIM; null for an accumulator.
        /// </summary>
        public int[] Current { get; set; }

        /// <summary>
        /// An all-zero status that accepts any stat name.
        /// </summary>
        public CurrentStatus()
        {
        }

        /// <summary>
        /// A status started from calculated stats (indexed by StatNames): HP and MP full, EN and TIM 0.
        /// </summary>
        public CurrentStatus(int[] calculatedStats)
        {
            Current = new int[liveNames.Length];
            SetMaxima(calculatedStats);
            FillToMaxima();
            followsMaxima = true;
        }

        /// <summary>
        /// A copy of another status; a null one gives an uninitialised status (Current null).
        /// </summary>
        public CurrentStatus(CurrentStatus other)
        {
            if (other == null)
            {
                return;
            }
            Current = other.Current == null ? null : (int[])other.Current.Clone();
            maxima = (int[])other.maxima.Clone();
            others = new Dictionary<string, int>(other.others);
            fractions = new Dictionary<string, double>(other.fractions);
        }

        /// <summary>
        /// A value by stat name: a live value, a maximum, or any other name (0 until written).
        /// </summary>
        public int this[string stat]
        {
            get
            {
                int index = Array.IndexOf(liveNames, stat);
                if (Current != null && index != -1)
                {
                    return Current[index];
                }
                index = Array.IndexOf(maximumNames, stat);
                if (Current != null && index != -1)
                {
                    return maxima[index];
                }
                int value;
                others.TryGetValue(stat, out value);
                return value;
            }
            set
            {
                int index = Array.IndexOf(liveNames, stat);
                if (Current != null && index != -1)
                {
                    Current[index] = value;
                    followsMaxima = false;
                }
                else
                {
                    others[stat] = value;
                }
            }
        }

        /// <summary>
        /// Whether this status holds the stat: true for the live stats CHP, CMP, CEN and TIM.
        /// </summary>
        public bool Contains(string stat)
        {
            return Current != null && Array.IndexOf(liveNames, stat) != -1;
        }

        /// <summary>
        /// Starts a combat over: TIM back to 0 and no pending fractions.
        /// </summary>
        public void ResetStats()
        {
            this["TIM"] = 0;
            fractions.Clear();
        }

        /// <summary>
        /// Takes the maxima from newly calculated stats and keeps the live values within 0..maximum.
        /// </summary>
        public void UpdateStats(int[] calculatedStats)
        {
            if (Current == null)
            {
                Current = new int[liveNames.Length];
            }
            SetMaxima(calculatedStats);
            if (followsMaxima)
            {
                FillToMaxima();
            }
            for (int i = 0; i < liveNames.Length; i++)
            {
                if (maximumNames[i] != null)
                {
                    Current[i] = Math.Max(0, Math.Min(Current[i], maxima[i]));
                }
            }
        }

        /// <summary>
        /// A value including the fraction AddDouble has not yet applied.
        /// </summary>
        public double FullStat(string stat)
        {
            double fraction;
            fractions.TryGetValue(stat, out fraction);
            return this[stat] + fraction;
        }

        /// <summary>
        /// Adds a fractional change: the whole part (toward zero) is applied, the rest is kept for
        /// later calls. Returns the whole-number change applied.
        /// </summary>
        public int AddDouble(string stat, double amount)
        {
            double fraction;
            fractions.TryGetValue(stat, out fraction);
            double total = fraction + amount;
            int whole = (int)Math.Truncate(total);
            fractions[stat] = total - whole;
            if (whole != 0)
            {
                this[stat] += whole;
            }
            return whole;
        }

        /// <summary>
        /// Reads the maxima out of calculated stats indexed by StatNames.
        /// </summary>
        private void SetMaxima(int[] calculatedStats)
        {
            for (int i = 0; i < liveNames.Length; i++)
            {
                maxima[i] = maximumNames[i] == null ? 0 : calculatedStats[StatNames.GetStatIndex(maximumNames[i])];
            }
        }

        /// <summary>
        /// Sets HP and MP to their maxima; EN and TIM start at 0.
        /// </summary>
        private void FillToMaxima()
        {
            Current[0] = maxima[0];
            Current[1] = maxima[1];
        }
    }
}
