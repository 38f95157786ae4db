using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Animation class that handles different types of battle animations
    /// </summary>
    class BattleAnimation
    {
        #region Members

        //Whether the BattleAnimation instance has finished
        public bool finished;

        //The currently moving combatant 
        public Combatant movingCombatant;

        //The basic animation applied in OVERLAY, PROJECTILE, or BATTLE_MESSAGE
        public AnimatingSprite animation;

        //the travel rate of combatants and projectiles in MOVEMENT and PROJECTILE
        public double travelRate;

        //The direction of travel for combatants and projectiles in MOVEMENT and PROJECTILE
        public Vector2 travelDirection;

        //The current location of a projectile and overlay sprites
        public Vector2 currentLocation;

        //The destination of a projectile and for combatants in movement
        public Vector2 destination;

        //The type of animation
        public AnimationType type;

        //The message to be shown on a character, here for Idle Loops
        public string text;

        //Overlay texture that can optionally be put instead of the Animating Sprite
        public Texture2D staticTexture;

        //A counter mainly for Character Animations to fade
        public double elapsedTime;

        //The color of a character message
        public Color color;

        //The scalar of a chracter message
        public float scalar;

        //Milliseconds to wait if this is a wait animation
        public int millisecondsWait;

        //If the animation is in front of the screen vs behind
        public bool inFront;

        #endregion Members

        #region Animations

        //The templates for animations
        public static Texture2D DamageCombatEffectTexture;
        public static Texture2D HealingCombatEffectTexture;
        public static AnimatingSprite[] SkillAnimations;

        #endregion Animations

        #region Constructors

        /// <summary>
        /// Constructor for a wait animation
        /// </summary>
        public BattleAnimation(int milliseconds)
        {
            finished = false;
            type = AnimationType.WAIT;
            millisecondsWait = milliseconds;
            elapsedTime = 0;
        }

        /// <summary>
        /// Constructor for an idle loop, which finishes instantly (for optimization reasons).
        /// Last character of the list will always be playing the loop to prevent multiple AsymmetricCombatant's
        /// animations from messing anything up.
        /// </summary>
        /// <param name="c"></param>
        public BattleAnimation(Combatant c)
        {
            // Finishes on construction; its only effect is switching the sprite back to its
            // default animation.
            finished = true;
            c.CombatSprite.PlayAnimation(c.DefaultAnimationName);
            type = AnimationType.IDLE_LOOP;
        }

        /// <summary>
        /// Constructor for a combatant animation, applied to a character directly
        /// </summary>
        /// <param name="c">the combatant the animation will be applied to.</param>
        /// <param name="animationType">type of animation to be used.</param>
        /// <param name="defaultAnimation">whether this will be the default animation played afterwards</param>
        /// <param name="reversed">whether the animation will be reversed</param>
        public BattleAnimation(Combatant c, string animationType, bool defaultAnimation, bool reversed)
        {
            finished = false;
            movingCombatant = c;
            c.CombatSprite.PlayReversed = reversed;
            c.CombatSprite.PlayAnimation(animationType);
            type = AnimationType.COMBATANT_ANIMATION;
            if(defaultAnimation)
            {
                // Later COMBATANT_ANIMATION steps return to this animation when they complete.
                c.DefaultAnimationName = animationType;
            }
        }

        /// <summary>
        /// Constructor for a movement animation, applied to a character directly
        /// </summary>
        /// <param name="c">The combatant the movement will be applied to.</param>
        /// <param name="end">the endpoint to move to.</param>
        public BattleAnimation(Combatant c, Vector2 end)
        {
            finished = false;
            movingCombatant = c;
            c.CombatSprite.PlayAnimation("Walk");
            destination = end;
            // Fixed walking speed in units per second; the combatant-to-combatant constructor
            // takes its speed from the caller instead.
            travelRate = 800;
            travelDirection = end - c.Position;
            // If the combatant already stands at the destination, the direction is a zero vector
            // and Normalize yields NaN components; Update still finishes at once because the
            // distance is below one step.
            travelDirection.Normalize();
            type = AnimationType.MOVEMENT;
        }

        /// <summary>
        /// Constructor for movement animation applied to one combatant that moves to another.
        /// </summary>
        /// <param name="c">combatant that will move to the other.</param>
        /// <param name="tc">Position of movement with respect to this combatant.</param>
        public BattleAnimation(Combatant c, Combatant tc, int givenTravelRate)
        {
            finished = false;
            movingCombatant = c;
            // Stops 57 units short on the mover's side: a right-team target is approached from its
            // left (-57), a left-team target from its right (+57). The same offset is used by
            // NormalizePosition for "in front".
            destination = tc.Position + (tc.RightTeam ? -1 : 1)*new Vector2(57f, 0);
            travelRate = givenTravelRate;
            travelDirection = destination - c.Position;
            travelDirection.Normalize();
            type = AnimationType.MOVEMENT;
        }

        /// <summary>
        /// Constructor for an animation occuring at a given position (overlay animation)
        /// </summary>
        /// <param name="animationNumber">number of the SkillAnimation to be used.</param>
        /// <param name="subAnimation">subAnimation to be played.</param>
        /// <param name="position">position the animation will be played at.</param>
        public BattleAnimation(int animationNumber, int subAnimation, Vector2 position)
        {
            animation = (AnimatingSprite)SkillAnimations[animationNumber].Clone();
            animation.PlayAnimation(subAnimation);
            animation.Color = Color.White;
            finished = false;
            currentLocation = position;
            type = AnimationType.OVERLAY;
        }

        public BattleAnimation(int animationNumber, int subAnimation, Combatant c, Color color, bool reversed, bool inFront)
        {
            animation = (AnimatingSprite)SkillAnimations[animationNumber].Clone();
            animation.Color = color;
            animation.PlayReversed = reversed;
            animation.PlayAnimation(subAnimation);
            finished = false;
            movingCombatant = c;
            type = AnimationType.OVERLAY;
            this.inFront = inFront;
        }

        /// <summary>
        /// Constructor for a projectile animation, applied between two combatants.
        /// </summary>
        /// <param name="animationNumber">number of the SkillAnimation to be used.</param>
        /// <param name="subAnimation">subAnimation to be played.</param>
        /// <param name="caster">the casting combatant.</param>
        /// <param name="target">the target combatant.</param>
        public BattleAnimation(int animationNumber, int subAnimation, Combatant caster, Combatant target, Color color, AnimationScript.ProjectilePathType pathType)
        {
            animation = (AnimatingSprite)SkillAnimations[animationNumber].Clone();
            // Normal paths anchor the caster end in front of the caster; Reversed paths anchor the
            // target end in front of the target instead.
            Vector2 casterPoint = NormalizePosition(caster, animation, pathType == AnimationScript.ProjectilePathType.Normal);
            Vector2 targetPoint = NormalizePosition(target, animation, pathType == AnimationScript.ProjectilePathType.Reversed);
            // Flipped when the caster is left of the target, so the sprite faces its direction of
            // travel.
            animation.IsFlipped = casterPoint.X < targetPoint.X;
            animation.Color = color;
            // The sub-animation is forced to loop so the projectile keeps animating for however
            // long the flight takes; the projectile finishes on arrival, not on playback
            // completion.
            animation.Animations[subAnimation].IsLoop = true;
            animation.PlayAnimation(subAnimation);
            finished = false;
            destination = targetPoint;
            currentLocation = casterPoint;
            travelRate = 1200;
            travelDirection = targetPoint - casterPoint;
            travelDirection.Normalize();
            type = AnimationType.PROJECTILE;
        }

        public BattleAnimation(Combatant c, string message, Color color, float scalar)
        {
            finished = false;
            movingCombatant = c;
            text = message;
            type = AnimationType.CHARACTER_MESSAGE;
            this.color = color;
            this.scalar = scalar;
            elapsedTime = 0;
        }

        #endregion Constructors

        #region New Update Code

        /// <summary>
        /// Updates the BattleAnimation instance
        /// </summary>
        /// <param name="gameTime">Game the BattleAnimation instance is bound to</param>
        public void Update(GameTime gameTime)
        {
            double elapsed = gameTime.ElapsedGameTime.TotalSeconds;
            switch(type)
            {
                case AnimationType.PROJECTILE:
                    // Snap to the destination once the remaining distance is shorter than one
                    // frame's step, so the projectile never overshoots and oscillates. At 1200
                    // units per second and a 1/60 s frame, the step is 20 units.
                    if ((currentLocation - destination).Length() < travelRate * elapsed)
                    {
                        currentLocation = destination;
                        finished = true;
                    }
                    else
                    {
                        currentLocation += travelDirection * (float)(travelRate * elapsed);
                    }
                    break;
                case AnimationType.MOVEMENT:
                    // Same snap rule as projectiles: if the gap is under one frame's step the
                    // combatant lands exactly on the destination and the animation ends.
                    if ((movingCombatant.Position - destination).Length() < travelRate * elapsed)
                    {
                        movingCombatant.Position = destination;
                        finished = true;
                    }
                    else
                    {
                        movingCombatant.Position += travelDirection * (float)(travelRate * elapsed);
                    }
                    break;
                case AnimationType.COMBATANT_ANIMATION:
                    if (movingCombatant.CombatSprite.IsPlaybackComplete)
                    {
                        // Reversed playback is cleared before returning to the default animation
                        // so the idle animation does not play backwards.
                        movingCombatant.CombatSprite.PlayReversed = false;
                        movingCombatant.CombatSprite.PlayAnimation(movingCombatant.DefaultAnimationName);
                        finished = true;
                    }
                    else if(movingCombatant.CombatSprite.isLoop)
                    {
                        finished = true;
                    }
                    break;
                case AnimationType.OVERLAY:
                    // Completion is checked before advancing the frame, so the last frame is still
                    // updated and drawn once more before the animation is removed.
                    if(animation.IsPlaybackComplete)
                    {
                        finished = true;
                    }
                    animation.UpdateAnimation((float)elapsed);
                    break;
                case AnimationType.IDLE_LOOP:
                    finished = true;
                    break;
                case AnimationType.CHARACTER_MESSAGE:
                    elapsedTime += elapsed;
                    // Character messages last a little over one second of elapsed game time.
                    if (elapsedTime > 1)
                    {
                        finished = true;
                    }
                    break;
                case AnimationType.WAIT:
                    elapsedTime += elapsed;
                    // elapsedTime holds seconds here, so it is scaled to milliseconds before
                    // comparing with millisecondsWait.
                    if(elapsedTime*1000 > millisecondsWait)
                    {
                        finished = true;
                    }
                    break;
            }
        }

        #endregion New Update Code

        #region Draw

        /// <summary>
        /// Draws the BattleAnimation instance in relation to the combatant.
        /// </summary>
        /// <param name="spriteBatch">SpriteBatch once again</param>
        /// <param name="gameTime">Game the BattleAnimation instance is bound to</param>
        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            switch (type)
            {
                case AnimationType.OVERLAY:
                    // An overlay tied to a combatant follows that combatant's current position
                    // each frame; without one it stays at the fixed currentLocation.
                    animation.Draw(spriteBatch, 
                        movingCombatant != null ? NormalizePosition(movingCombatant, animation, inFront) :
                            currentLocation, 0.095f, SpriteEffects.None);
                    break;
                case AnimationType.PROJECTILE:
                    animation.Draw(spriteBatch, currentLocation, 0, animation.IsFlipped ? SpriteEffects.FlipHorizontally : SpriteEffects.None);
                    break;
                case AnimationType.CHARACTER_MESSAGE:
                    Vector2 baseSize = Fonts.DamageFont.MeasureString(text);
                    // Text is centred horizontally on the combatant using its scaled width and
                    // raised by one and a half unscaled line heights.
                    Fonts.DrawBorderedText(spriteBatch, Fonts.DamageFont, text, movingCombatant.Position - new Vector2(
                            baseSize.X * scalar / 2, baseSize.Y * 1.5f), color, Color.Black, 0, new Vector2(0, 0), 
                            new Vector2(scalar, scalar), SpriteEffects.None, 0, 2);
                    break;
            }
        }

        public static Vector2 NormalizePosition(Combatant movingCombatant, AnimatingSprite animation, bool inFront)
        {
            // Shifts by 57 units toward the opponent when inFront, then lifts by a third of the
            // combatant's frame height. Non-centred sprites are also shifted up and left by half
            // their own frame, so their centre lands on that point.
            return movingCombatant.Position +
                (inFront ? (movingCombatant.RightTeam ? -1 : 1) * new Vector2(57f, 0) :
                    Vector2.Zero) +
            -(animation.IsCentered ? new Vector2(0, movingCombatant.CombatSprite.FrameDimensionsY() / 3) :
                new Vector2(animation.FrameDimensionsX() / 2, animation.FrameDimensionsY() / 2 +
                    movingCombatant.CombatSprite.FrameDimensionsY() / 3));
        }

        #endregion Draw

        #region Subdefinitions

        public enum AnimationType
        {
            OVERLAY, PROJECTILE, MOVEMENT, COMBATANT_ANIMATION, IDLE_LOOP, CHARACTER_MESSAGE, WAIT
        };

        #endregion //Subdefinitions
    }
}
