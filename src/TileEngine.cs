using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Draws the current map and moves the party around it. The party leader walks from tile to
    /// tile, kept on the grid: a step across a tile's middle makes the next tile its tile, which
    /// the session then encounters. The camera keeps the leader in the middle of the map area
    /// (the viewport above the hud), without showing space beyond the map's edges.
    /// </summary>
    public static class TileEngine
    {
        #region Constants

        /// <summary>
        /// Walking speed of the party, in pixels per second.
        /// </summary>
        private const float movementSpeed = 160f;

        /// <summary>
        /// How far a joystick drag must go, in pixels, before the party walks.
        /// </summary>
        private const float joystickDeadZone = 12f;

        /// <summary>
        /// Middle of the cross of movement arrows, in the lower left corner above the hud, and the
        /// distance of each arrow's middle from it.
        /// </summary>
        private static readonly Vector2 arrowsCenter = new Vector2(84, 322);
        private const float arrowsSpacing = 48f;

        /// <summary>
        /// Opacity of the movement arrows, so the map shows through them.
        /// </summary>
        private const float arrowsAlpha = 0.75f;

        #endregion

        #region Fields

        /// <summary>
        /// The pixels walked since the last fight or map change, for the random fights.
        /// </summary>
        private static double totalDistance;

        /// <summary>
        /// Where the current joystick drag started, or null when the screen is not touched.
        /// </summary>
        private static Vector2? joystickOrigin;

        /// <summary>
        /// The touch boxes of the movement arrows, indexed by Direction.
        /// </summary>
        private static readonly InputBox[] movementArrowBoxes =
        {
            new InputBox(), new InputBox(), new InputBox(), new InputBox()
        };

        #endregion

        #region Properties

        /// <summary>
        /// The area of the screen the map is drawn into.
        /// </summary>
        public static Rectangle Viewport { get; set; }

        /// <summary>
        /// Texture of the on-screen movement arrows (it points right).
        /// </summary>
        public static Texture2D MovementArrow { get; set; }

        /// <summary>
        /// The map being shown; set through SetMap.
        /// </summary>
        public static Map Map { get; private set; }

        /// <summary>
        /// Position of the party leader on the map.
        /// </summary>
        public static PlayerPosition PartyLeaderPosition { get; set; } = new PlayerPosition();

        /// <summary>
        /// Party leader position at the last interaction, which autosaves use.
        /// </summary>
        public static PlayerPosition LastInteractionPosition { get; private set; } = new PlayerPosition();

        /// <summary>
        /// The touch boxes of the movement arrows, indexed by Direction (Up, Down, Left, Right).
        /// The gameplay screen owns them; UpdateArrowBoxes places them.
        /// </summary>
        public static ReadOnlyCollection<InputBox> MovementArrowBoxes
        {
            get { return Array.AsReadOnly(movementArrowBoxes); }
        }

        /// <summary>
        /// The part of the viewport the map shows through: all of it above the hud's strip.
        /// </summary>
        private static Rectangle MapArea
        {
            get { return new Rectangle(Viewport.X, Viewport.Y, Viewport.Width, Viewport.Height - Hud.Height); }
        }

        #endregion

        #region Map

        /// <summary>
        /// Shows a map, placing the party at the given portal's landing tile, or at the map's spawn
        /// tile without one. The party itself is not touched (a new session sets the map before it
        /// has a party).
        /// </summary>
        public static void SetMap(Map newMap, Portal portalEntry)
        {
            if (newMap == null)
            {
                throw new ArgumentNullException("newMap");
            }

            Map = newMap;

            // the leader keeps facing the way it walked in
            Direction direction = PartyLeaderPosition != null ? PartyLeaderPosition.Direction : Direction.Down;
            PartyLeaderPosition = new PlayerPosition()
            {
                TilePosition = portalEntry != null ? portalEntry.LandingMapPosition : newMap.SpawnMapPosition,
                TileOffset = Vector2.Zero,
                Direction = direction,
                IsMoving = false
            };

            // a new map starts a new count towards random fights
            totalDistance = 0;
            joystickOrigin = null;

            // an autosave from here on lands on the new map
            UpdateLastInteraction();
        }

        /// <summary>
        /// Screen position of a map tile's top-left corner, through the camera that follows the
        /// party leader.
        /// </summary>
        public static Vector2 GetScreenPosition(Point mapPosition)
        {
            Vector2 origin = GetMapOrigin();
            return new Vector2(origin.X + mapPosition.X * Map.TileSize.X, origin.Y + mapPosition.Y * Map.TileSize.Y);
        }

        /// <summary>
        /// Records the party leader's current position as the last interaction position.
        /// </summary>
        public static void UpdateLastInteraction()
        {
            LastInteractionPosition = PartyLeaderPosition.Clone();
            LastInteractionPosition.IsMoving = false;
        }

        /// <summary>
        /// Whether the party cannot walk onto a tile: off the map, or blocked in the collision
        /// layer.
        /// </summary>
        public static bool IsBlocked(Point mapPosition)
        {
            if (mapPosition.X < 0 || mapPosition.Y < 0 ||
                mapPosition.X >= Map.MapDimensions.X || mapPosition.Y >= Map.MapDimensions.Y)
            {
                return true;
            }

            return Map.CollisionLayer[mapPosition.Y * Map.MapDimensions.X + mapPosition.X] != 0;
        }

        /// <summary>
        /// Screen position of the map's top-left corner. On each axis a map smaller than the map
        /// area is centred in it; a larger one is scrolled to put the leader in the middle, but
        /// never past its edges. Whole pixels, so the tiles meet without seams.
        /// </summary>
        private static Vector2 GetMapOrigin()
        {
            Rectangle area = MapArea;
            Point tileSize = Map.TileSize;
            Vector2 leaderCenter = new Vector2(
                PartyLeaderPosition.TilePosition.X * tileSize.X + PartyLeaderPosition.TileOffset.X + tileSize.X / 2f,
                PartyLeaderPosition.TilePosition.Y * tileSize.Y + PartyLeaderPosition.TileOffset.Y + tileSize.Y / 2f);

            return new Vector2(
                GetAxisOrigin(area.X, area.Width, Map.MapDimensions.X * tileSize.X, leaderCenter.X),
                GetAxisOrigin(area.Y, area.Height, Map.MapDimensions.Y * tileSize.Y, leaderCenter.Y));
        }

        /// <summary>
        /// The map's origin on one axis (see GetMapOrigin).
        /// </summary>
        private static float GetAxisOrigin(int areaStart, int areaLength, int mapLength, float leaderCenter)
        {
            if (mapLength <= areaLength)
            {
                return areaStart + (areaLength - mapLength) / 2;
            }

            float origin = areaStart + areaLength / 2f - leaderCenter;
            return (float)Math.Round(MathHelper.Clamp(origin, areaStart + areaLength - mapLength, areaStart));
        }

        #endregion

        #region Update

        /// <summary>
        /// Moves the party from the keys, the movement arrows or the joystick. Arriving on a tile
        /// encounters it; walking may start a random fight.
        /// </summary>
        public static void Update(GameTime gameTime)
        {
            if (Map == null || PartyLeaderPosition == null)
            {
                return;
            }

            Direction? direction = GetInputDirection();
            if (direction == null)
            {
                // without input the leader comes to rest in the middle of its tile
                PartyLeaderPosition.IsMoving = SettleOnTile(PartyLeaderPosition, movementSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds);
                return;
            }

            // walk
            PlayerPosition position = PartyLeaderPosition;
            position.Direction = direction.Value;
            Point tileBefore = position.TilePosition;
            Vector2 pixelBefore = GetMapPixelPosition(position);
            bool arrived = Move(position, direction.Value, movementSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds);
            float distance = Vector2.Distance(pixelBefore, GetMapPixelPosition(position));
            position.IsMoving = distance > 0;

            // a new tile is encountered; whatever is there ends this step
            if (arrived && position.TilePosition != tileBefore)
            {
                if (Session.EncounterTile(position.TilePosition))
                {
                    position.IsMoving = false;
                    return;
                }
            }

            // the walked distance may bring a random fight
            if (distance > 0)
            {
                totalDistance += distance;
                if (Session.CheckForRandomCombat(Map.RandomCombat, Map.TileSize.X, distance, totalDistance))
                {
                    totalDistance = 0;
                    position.IsMoving = false;
                }
            }
        }

        /// <summary>
        /// The way the player asks the party to walk this frame, or null: the held movement keys
        /// first, then the arrows or the joystick, whichever the controls setting uses.
        /// </summary>
        private static Direction? GetInputDirection()
        {
            // keys
            if (InputManager.IsActionPressed(InputManager.Action.MoveCharacterUp))
            {
                return Direction.Up;
            }
            if (InputManager.IsActionPressed(InputManager.Action.MoveCharacterDown))
            {
                return Direction.Down;
            }
            if (InputManager.IsActionPressed(InputManager.Action.MoveCharacterLeft))
            {
                return Direction.Left;
            }
            if (InputManager.IsActionPressed(InputManager.Action.MoveCharacterRight))
            {
                return Direction.Right;
            }

            if (!InfiniteCaveGame.JoystickControl)
            {
                // an arrow walks while it is held
                joystickOrigin = null;
                for (int i = 0; i < movementArrowBoxes.Length; i++)
                {
                    if (movementArrowBoxes[i].IsHover())
                    {
                        return (Direction)i;
                    }
                }
                return null;
            }

            return GetJoystickDirection();
        }

        /// <summary>
        /// The joystick: a touch on the map area sets the stick's middle, and dragging away from
        /// it walks the party along the drag's longer axis.
        /// </summary>
        private static Direction? GetJoystickDirection()
        {
            // the touch position is kept on the frame of the release, which does not walk
            Vector2 touch = InputManager.CurrentTouch;
            bool touched = touch.X >= 0 && !InputManager.IsTouchTriggered();
            if (!touched)
            {
                joystickOrigin = null;
                return null;
            }

            // a drag starts only on the map area, not on the hud
            if (joystickOrigin == null)
            {
                if (!MapArea.Contains((int)touch.X, (int)touch.Y))
                {
                    return null;
                }
                joystickOrigin = touch;
            }

            Vector2 drag = touch - joystickOrigin.Value;
            if (drag.Length() < joystickDeadZone)
            {
                return null;
            }
            if (Math.Abs(drag.X) > Math.Abs(drag.Y))
            {
                return drag.X > 0 ? Direction.Right : Direction.Left;
            }
            return drag.Y > 0 ? Direction.Down : Direction.Up;
        }

        /// <summary>
        /// Moves the leader up to step pixels one way. The leader first lines up with the grid on
        /// the other axis, then walks; it stops in the middle of its tile when the next tile is
        /// blocked. Returns whether it crossed into the next tile.
        /// </summary>
        private static bool Move(PlayerPosition position, Direction direction, float step)
        {
            Point delta = GetDirectionVector(direction);
            bool horizontal = delta.X != 0;
            int sign = delta.X + delta.Y;
            Vector2 offset = position.TileOffset;

            // line up with the grid on the other axis first
            float across = horizontal ? offset.Y : offset.X;
            float correction = Math.Min(step, Math.Abs(across));
            across -= Math.Sign(across) * correction;
            step -= correction;

            // walk along the axis, up to the middle of the tile when the next one is blocked
            float along = (horizontal ? offset.X : offset.Y) + sign * step;
            Point nextTile = new Point(position.TilePosition.X + delta.X, position.TilePosition.Y + delta.Y);
            if (sign * along > 0 && IsBlocked(nextTile))
            {
                along = 0;
            }

            // past the middle of the two tiles, the next one is the leader's tile
            bool arrived = false;
            float tileLength = horizontal ? Map.TileSize.X : Map.TileSize.Y;
            if (Math.Abs(along) > tileLength / 2)
            {
                position.TilePosition = nextTile;
                along -= sign * tileLength;
                arrived = true;
            }

            position.TileOffset = horizontal ? new Vector2(along, across) : new Vector2(across, along);
            return arrived;
        }

        /// <summary>
        /// Moves the leader up to step pixels towards the middle of its tile. Returns whether it
        /// moved.
        /// </summary>
        private static bool SettleOnTile(PlayerPosition position, float step)
        {
            Vector2 offset = position.TileOffset;
            if (offset == Vector2.Zero)
            {
                return false;
            }

            float length = offset.Length();
            position.TileOffset = length <= step ? Vector2.Zero : offset * ((length - step) / length);
            return true;
        }

        /// <summary>
        /// The tile step of a direction.
        /// </summary>
        private static Point GetDirectionVector(Direction direction)
        {
            switch (direction)
            {
                case Direction.Up:
                    return new Point(0, -1);
                case Direction.Down:
                    return new Point(0, 1);
                case Direction.Left:
                    return new Point(-1, 0);
                default:
                    return new Point(1, 0);
            }
        }

        /// <summary>
        /// The leader's position in map pixels.
        /// </summary>
        private static Vector2 GetMapPixelPosition(PlayerPosition position)
        {
            return new Vector2(position.TilePosition.X * Map.TileSize.X, position.TilePosition.Y * Map.TileSize.Y) + position.TileOffset;
        }

        #endregion

        #region Movement Arrows

        /// <summary>
        /// Places the arrows' touch boxes, or moves them off the screen when the joystick is used.
        /// </summary>
        public static void UpdateArrowBoxes()
        {
            for (int i = 0; i < movementArrowBoxes.Length; i++)
            {
                if (InfiniteCaveGame.JoystickControl || MovementArrow == null)
                {
                    movementArrowBoxes[i].bounds = new Rectangle(-100, -100, 0, 0);
                }
                else
                {
                    movementArrowBoxes[i].bounds = GetArrowBounds((Direction)i);
                }
            }
        }

        /// <summary>
        /// Where an arrow is drawn: the four arrows form a cross around arrowsCenter.
        /// </summary>
        private static Rectangle GetArrowBounds(Direction direction)
        {
            Point delta = GetDirectionVector(direction);
            Vector2 center = arrowsCenter + new Vector2(delta.X, delta.Y) * arrowsSpacing;
            return new Rectangle(
                (int)center.X - MovementArrow.Width / 2, (int)center.Y - MovementArrow.Height / 2,
                MovementArrow.Width, MovementArrow.Height);
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the chosen map layers over the tiles that show in the viewport, inside a begun
        /// sprite batch.
        /// </summary>
        public static void DrawLayers(SpriteBatch spriteBatch, bool drawBase, bool drawFringe, bool drawObject)
        {
            Texture2D texture = Map.Texture;
            if (texture == null)
            {
                return;
            }

            // only the tiles inside the viewport
            Point tileSize = Map.TileSize;
            Vector2 origin = GetMapOrigin();
            int firstX = Math.Max(0, (int)Math.Floor((Viewport.Left - origin.X) / tileSize.X));
            int firstY = Math.Max(0, (int)Math.Floor((Viewport.Top - origin.Y) / tileSize.Y));
            int lastX = Math.Min(Map.MapDimensions.X - 1, (int)Math.Floor((Viewport.Right - origin.X) / tileSize.X));
            int lastY = Math.Min(Map.MapDimensions.Y - 1, (int)Math.Floor((Viewport.Bottom - origin.Y) / tileSize.Y));

            for (int y = firstY; y <= lastY; y++)
            {
                for (int x = firstX; x <= lastX; x++)
                {
                    int index = y * Map.MapDimensions.X + x;
                    Vector2 position = new Vector2(origin.X + x * tileSize.X, origin.Y + y * tileSize.Y);

                    if (drawBase)
                    {
                        DrawTile(spriteBatch, texture, Map.BaseLayer, index, position);
                    }
                    if (drawFringe)
                    {
                        DrawTile(spriteBatch, texture, Map.FringeLayer, index, position);
                    }
                    if (drawObject)
                    {
                        DrawTile(spriteBatch, texture, Map.ObjectLayer, index, position);
                    }
                }
            }
        }

        /// <summary>
        /// Draws one tile of a layer from the tile sheet; -1 (or a missing layer) draws nothing.
        /// </summary>
        private static void DrawTile(SpriteBatch spriteBatch, Texture2D texture, int[] layer, int index, Vector2 position)
        {
            if (layer == null || index >= layer.Length || layer[index] < 0)
            {
                return;
            }

            int tile = layer[index];
            Rectangle source = new Rectangle(
                (tile % Map.TilesPerRow) * Map.TileSize.X, (tile / Map.TilesPerRow) * Map.TileSize.Y,
                Map.TileSize.X, Map.TileSize.Y);
            spriteBatch.Draw(texture, position, source, Color.White);
        }

        /// <summary>
        /// Draws the on-screen movement arrows, the one held brighter.
        /// </summary>
        public static void DrawArrows(SpriteBatch spriteBatch)
        {
            Vector2 textureCenter = new Vector2(MovementArrow.Width / 2f, MovementArrow.Height / 2f);
            for (int i = 0; i < movementArrowBoxes.Length; i++)
            {
                Direction direction = (Direction)i;
                Rectangle bounds = GetArrowBounds(direction);
                Point delta = GetDirectionVector(direction);

                // the texture points right; turn it the arrow's way
                float rotation = (float)Math.Atan2(delta.Y, delta.X);
                Color color = Color.White * (movementArrowBoxes[i].IsHover() ? 1f : arrowsAlpha);
                spriteBatch.Draw(MovementArrow, new Vector2(bounds.Center.X, bounds.Center.Y), null, color,
                    rotation, textureCenter, 1f, SpriteEffects.None, 0f);
            }
        }

        #endregion
    }
}
