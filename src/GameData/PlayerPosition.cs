using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// Where the party leader stands on the map: tile, offset into it and facing.
    /// </summary>
    public class PlayerPosition
    {
        /// <summary>
        /// The way the leader faces.
        /// </summary>
        public Direction Direction { get; set; }

        /// <summary>
        /// The tile the leader stands on.
        /// </summary>
        public Point TilePosition { get; set; }

        /// <summary>
        /// The offset in pixels from the tile while moving.
        /// </summary>
        public Vector2 TileOffset { get; set; }

        /// <summary>
        /// Whether the leader is moving.
        /// </summary>
        public bool IsMoving { get; set; }

        /// <summary>
        /// The leader's position on the screen: the top-left corner of its tile where the tile
        /// engine's camera draws it, moved by the offset into the tile.
        /// </summary>
        public Vector2 ScreenPosition
        {
            get
            {
                return InfiniteCave.TileEngine.GetScreenPosition(TilePosition) + TileOffset;
            }
        }

        /// <summary>
        /// A copy of this position, so that later moves leave the copy unchanged.
        /// </summary>
        public PlayerPosition Clone()
        {
            return (PlayerPosition)MemberwiseClone();
        }
    }
}
