using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// A player or monster taking part in a combat, with its combat-local status and position.
    /// </summary>
    public abstract class Combatant
    {
        #region Character

        /// <summary>
        /// The underlying player or monster.
        /// </summary>
        public abstract FightingCharacter Character { get; }

        /// <summary>
        /// The combatant's animation state.
        /// </summary>
        public abstract Character.CharacterState State { get; set; }

        /// <summary>
        /// The combat sprite; may be null for a monster without one.
        /// </summary>
        public abstract AnimatingSprite CombatSprite { get; }

        /// <summary>
        /// Display name, with a suffix for duplicates.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Short name used on monster target buttons.
        /// </summary>
        public string ShortName { get; set; }

        #endregion

        #region Combat State

        /// <summary>
        /// The combat-local live status.
        /// </summary>
        public CurrentStatus CurrentStatus { get; set; }

        /// <summary>
        /// Whether the combatant is dead or dying.
        /// </summary>
        public bool IsDeadOrDying { get; set; }

        /// <summary>
        /// Whether the combatant has taken its turn; only the combatant whose turn it is has false.
        /// </summary>
        public bool IsTurnTaken { get; set; } = true;

        /// <summary>
        /// True for the player side.
        /// </summary>
        public bool RightTeam { get; set; }

        #endregion

        #region Position and Animation

        /// <summary>
        /// Anchor point of the combatant on screen, near its feet.
        /// </summary>
        public Vector2 Position { get; set; }

        /// <summary>
        /// Home position that the Return animation walks back to.
        /// </summary>
        public Vector2 OriginalPosition { get; set; }

        /// <summary>
        /// Animation played when no other one is running.
        /// </summary>
        public string DefaultAnimationName { get; set; } = "Idle";

        #endregion

        #region Bounds, Update and Draw

        /// <summary>
        /// Touch bounds of the combatant's sprite.
        /// </summary>
        public virtual Rectangle getBounds()
        {
            AnimatingSprite sprite = CombatSprite;
            if (sprite == null)
            {
                // A monster without a sprite gets an empty box at its feet.
                return new Rectangle((int)Position.X, (int)Position.Y, 0, 0);
            }

            // The frame as drawn: the sprite's SourceOffset (from the frame's centre when
            // IsCentered) sits at Position.
            Vector2 origin = sprite.SourceOffset;
            if (sprite.IsCentered)
            {
                origin += new Vector2(sprite.FrameDimensionsX() / 2f, sprite.FrameDimensionsY() / 2f);
            }
            return new Rectangle((int)(Position.X - origin.X), (int)(Position.Y - origin.Y),
                sprite.FrameDimensionsX(), sprite.FrameDimensionsY());
        }

        /// <summary>
        /// Advances the combat sprite's animation.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            CombatSprite?.UpdateAnimation((float)gameTime.ElapsedGameTime.TotalSeconds);
        }

        /// <summary>
        /// Draws the combat sprite at Position into the already begun shared sprite batch.
        /// </summary>
        public virtual void Draw(GameTime gameTime)
        {
            if (CombatSprite == null)
            {
                return;
            }

            // Depth 0 is the front: a combatant lower on the screen is nearer. The highlight rings
            // are drawn one pixel either side of this depth.
            Viewport viewport = Session.ScreenManager.GraphicsDevice.Viewport;
            CombatSprite.Draw(Session.ScreenManager.SpriteBatch, Position, 1 - Position.Y / viewport.Height);
        }

        #endregion
    }
}
