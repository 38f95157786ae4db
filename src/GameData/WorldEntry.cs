using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A map entry that also names the map it is on (quest chests and fixed combats, removed entries).
    /// </summary>
    public class WorldEntry<T> : MapEntry<T>
    {
        /// <summary>
        /// The content name of the map the entry is on.
        /// </summary>
        public string MapContentName { get; set; }
    }
}
