using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// The random fights of a map: how often they happen, which monsters and how many.
    /// </summary>
    public class RandomCombat
    {
        /// <summary>
        /// The tiles walked before a fight can happen.
        /// </summary>
        public int MinTiles { get; set; }

        /// <summary>
        /// The encounter chance per tile walked, per tile of distance counted.
        /// </summary>
        public double EncounterRateRate { get; set; }

        /// <summary>
        /// The most tiles of distance counted towards the encounter chance.
        /// </summary>
        public int MaxEncounterRateNum { get; set; }

        /// <summary>
        /// The monsters that may appear, with their weights.
        /// </summary>
        public List<WeightedContentEntry<Monster>> Entries { get; set; } = new List<WeightedContentEntry<Monster>>();

        /// <summary>
        /// The chance to flee, in percent.
        /// </summary>
        public int FleeProbability { get; set; }

        /// <summary>
        /// The range of the number of monsters.
        /// </summary>
        public Int32Range MonsterCountRange { get; set; }
    }
}
