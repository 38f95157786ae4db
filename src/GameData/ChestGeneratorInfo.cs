using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// What treasure chests are filled from: the gear and item spaces, their weights and costs.
    /// </summary>
    public class ChestGeneratorInfo
    {
        /// <summary>
        /// Chance that a bought piece is an item rather than equipment.
        /// </summary>
        public double ItemChance { get; set; }

        /// <summary>
        /// Gear-space names of the equipment chests can hold.
        /// </summary>
        public List<string> EquipmentSpaces { get; set; } = new List<string>();

        /// <summary>
        /// The draw weight of each equipment space.
        /// </summary>
        public List<int> EquipmentSpacesWeights { get; set; } = new List<int>();

        /// <summary>
        /// Gear-space names of the items chests can hold.
        /// </summary>
        public List<string> ItemGenerationSpaces { get; set; } = new List<string>();

        /// <summary>
        /// The draw weight of each item space.
        /// </summary>
        public List<int> ItemGenerationWeights { get; set; } = new List<int>();

        /// <summary>
        /// Gold cost of one item, per item space.
        /// </summary>
        public int[] CostPerItem { get; set; }
    }
}
