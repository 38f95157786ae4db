using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A fight with set monsters, standing on a map tile.
    /// </summary>
    public class FixedCombat
    {
        /// <summary>
        /// The monsters of the fight; the first is drawn on the map.
        /// </summary>
        public List<ContentEntry<Monster>> Entries { get; set; } = new List<ContentEntry<Monster>>();
    }
}
