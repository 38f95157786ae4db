using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Draws the current map and moves the party around it.
    /// </summary>
    public static class TileEngine
    {
        #region Properties

        /// <summary>
        /// The area of the screen the map is drawn into.
        /// </summary>
        public static Rectangle Viewport { get; set; }

        /// <summary>
        /// Texture of the on-screen movement arrows.
        /// </summary>
        public static Texture2D MovementArrow { get; set; }

        /// <summary>
        /// The map being shown; set through SetMap.
        /// </summary>
        public static Map Map { get; private set; }

        /// <summary>
        /// Position of the party leader on the map.
        /// </summary>
        public static PlayerPosition PartyLeaderPosition { get; set; }

        /// <summary>
        /// Party leader position at the last interaction, which autosaves use.
        /// </summary>
        public static PlayerPosition LastInteractionPostion { get; private set; }

        #endregion

        #region Map

        /// <summary>
        /// Shows a map, placing the party at the given portal if there is one.
        /// </summary>
        public static void SetMap(Map newMap, Portal portalEntry)
        {
            throw new NotImplementedException("[world]");
        }

        /// <summary>
        /// Screen position of a map tile.
        /// </summary>
        public static Vector2 GetScreenPosition(Point mapPosition)
        {
            throw new NotImplementedException("[world]");
        }

        /// <summary>
        /// Records the party leader's current position as the last interaction position.
        /// </summary>
        public static void UpdateLastInteraction()
        {
            throw new NotImplementedException("[world]");
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Moves the party and triggers whatever it walks into.
        /// </summary>
        public static void Update(GameTime gameTime)
        {
            throw new NotImplementedException("[world]");
        }

        /// <summary>
        /// Draws the chosen map layers.
        /// </summary>
        public static void DrawLayers(SpriteBatch spriteBatch, bool drawBase, bool drawFringe, bool drawObject)
        {
            throw new NotImplementedException("[world]");
        }

        /// <summary>
        /// Draws the on-screen movement arrows.
        /// </summary>
        public static void DrawArrows(SpriteBatch spriteBatch)
        {
            throw new NotImplementedException("[world]");
        }

        #endregion
    }
}
