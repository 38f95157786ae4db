using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A content entry placed on a tile of a map (portal, chest, NPC, fixed combat, ...).
    /// </summary>
    public class MapEntry<T> : ContentEntry<T>
    {
        /// <summary>
        /// The tile the entry stands on.
        /// </summary>
        public Point MapPosition { get; set; }

        /// <summary>
        /// The way the entry faces.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public Direction Direction { get; set; }

        /// <summary>
        /// The sprite drawn on the map for this entry (fixed combats).
        /// </summary>
        [ContentSerializer(Optional = true)]
        public AnimatingSprite MapSprite { get; set; }
    }
}
