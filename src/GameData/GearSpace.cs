using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// The space gear is generated from: its base types, their weights and the gold value.
    /// </summary>
    public class GearSpace
    {
        /// <summary>
        /// The gear space's name; equals its asset file name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The base types gear is drawn from.
        /// </summary>
        public List<GearBaseType> BaseTypes { get; set; } = new List<GearBaseType>();

        /// <summary>
        /// The draw weight of each base type.
        /// </summary>
        public List<int> BaseWeights { get; set; } = new List<int>();

        /// <summary>
        /// Gold value at level 0.
        /// </summary>
        public int BaseValue { get; set; }

        /// <summary>
        /// Gold value added per level.
        /// </summary>
        public int ValuePerLevel { get; set; }

        /// <summary>
        /// Names of the classes that can use gear from this space.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<string> SupportedClasses { get; set; } = new List<string>();
    }
}
