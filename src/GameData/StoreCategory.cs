using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// One category of a store: the gear spaces it draws from and how it rolls levels and power.
    /// </summary>
    public class StoreCategory
    {
        /// <summary>
        /// The gear currently for sale; filled by StoreGenerator.
        /// </summary>
        [ContentSerializerIgnore]
        public List<Gear> AvailableGear { get; set; }

        /// <summary>
        /// The asset names of the gear spaces the category draws from.
        /// </summary>
        public List<string> AvailableGearSpaces { get; set; } = new List<string>();

        /// <summary>
        /// The weights of AvailableGearSpaces; empty means one gear item per space.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<int> Weights { get; set; } = new List<int>();

        /// <summary>
        /// The level offset of each generated item; its count is the number of items.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<int> LevelOffset { get; set; } = new List<int>();

        /// <summary>
        /// The level gained per shop level for each item.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<double> PerLevelOffset { get; set; } = new List<double>();

        /// <summary>
        /// The cap on shop levels counted by PerLevelOffset.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public int MaxLevelOffsets { get; set; }

        /// <summary>
        /// The power probability of each item.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<double> PowerProb { get; set; } = new List<double>();

        /// <summary>
        /// The power probability gained per shop level for each item.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<double> PowerProbPerLevel { get; set; } = new List<double>();

        /// <summary>
        /// The cap on shop levels counted by PowerProbPerLevel.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public int MaxPowerLevels { get; set; }

        /// <summary>
        /// Whether each item has at least one power.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<bool> PowerForced { get; set; } = new List<bool>();

        /// <summary>
        /// The deepest floor the gear was last generated for.
        /// </summary>
        [ContentSerializerIgnore]
        public int LastGenerated { get; set; }

        /// <summary>
        /// A copy whose generated gear changes without touching this category.
        /// </summary>
        public StoreCategory Clone()
        {
            StoreCategory copy = (StoreCategory)MemberwiseClone();
            copy.AvailableGear = AvailableGear == null ? null : new List<Gear>(AvailableGear);
            return copy;
        }
    }
}
