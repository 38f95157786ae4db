using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A content entry with a weight for random picks (the monsters of a random combat).
    /// </summary>
    public class WeightedContentEntry<T> : ContentEntry<T>
    {
        /// <summary>
        /// The relative chance of picking this entry.
        /// </summary>
        public int Weight { get; set; }
    }
}
