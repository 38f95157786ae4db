using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A sprite sheet with named frame animations, played back and drawn at a position.
    /// </summary>
    public class AnimatingSprite
    {
        /// <summary>
        /// Asset name of the sprite sheet, loaded into Texture when first used.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string TextureName { get; set; }

        private Texture2D texture;

        /// <summary>
        /// The sprite sheet.
        /// </summary>
        [ContentSerializerIgnore]
        public Texture2D Texture
        {
            get { return LazyContent.Load(ref texture, TextureName); }
            set { texture = value; }
        }

        /// <summary>
        /// Size of one frame in pixels.
        /// </summary>
        public Point FrameDimensions { get; set; }

        /// <summary>
        /// Frames on each row of the sheet; animation frames are numbered from 1, row by row.
        /// </summary>
        public int FramesPerRow { get; set; }

        /// <summary>
        /// The point of the frame (in frame pixels) that is drawn at the draw position; with
        /// IsCentered it is measured from the frame's centre instead of its top-left corner.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public Vector2 SourceOffset { get; set; }

        /// <summary>
        /// Tint the sprite is drawn with.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public Color Color { get; set; } = Color.White;

        /// <summary>
        /// Hue the sprite is tinted with (0-6 around the colour wheel); 0 means no tint.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public float Chroma { get; set; }

        /// <summary>
        /// Whether the sprite is drawn mirrored.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public bool IsFlipped { get; set; }

        /// <summary>
        /// Whether the frame's centre (plus SourceOffset) is drawn at the draw position.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public bool IsCentered { get; set; }

        /// <summary>
        /// Whether animations play from last frame to first.
        /// </summary>
        [ContentSerializerIgnore]
        public bool PlayReversed { get; set; }

        /// <summary>
        /// The animations the sprite can play.
        /// </summary>
        public List<Animation> Animations { get; set; } = new List<Animation>();

        /// <summary>
        /// Index of the playing animation in Animations, or -1.
        /// </summary>
        private int currentAnimation = -1;

        /// <summary>
        /// The frame shown, numbered from 1 like Animation's frames.
        /// </summary>
        private int currentFrame = 1;

        /// <summary>
        /// Seconds the current frame has been shown.
        /// </summary>
        private float frameTime;

        /// <summary>
        /// Whether a non-looping animation has shown its last frame for its interval.
        /// </summary>
        private bool isPlaybackComplete = true;

        /// <summary>
        /// The playing animation, or null.
        /// </summary>
        internal Animation CurrentAnimation
        {
            get { return currentAnimation >= 0 && currentAnimation < Animations.Count ? Animations[currentAnimation] : null; }
        }

        /// <summary>
        /// Whether the current animation has reached its end (always false for a looping one,
        /// true when nothing plays).
        /// </summary>
        [ContentSerializerIgnore]
        public bool IsPlaybackComplete
        {
            get { return isPlaybackComplete; }
        }

        /// <summary>
        /// Whether the current animation loops.
        /// </summary>
        [ContentSerializerIgnore]
        public bool isLoop
        {
            get { return CurrentAnimation != null && CurrentAnimation.IsLoop; }
        }

        /// <summary>
        /// Adds an animation.
        /// </summary>
        public void AddAnimation(Animation animation)
        {
            Animations.Add(animation);
        }

        /// <summary>
        /// Starts the animation at an index from its first frame (its last when PlayReversed).
        /// </summary>
        public void PlayAnimation(int index)
        {
            if (index < 0 || index >= Animations.Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            currentAnimation = index;
            currentFrame = PlayReversed ? Animations[index].EndingFrame : Animations[index].StartingFrame;
            frameTime = 0;
            isPlaybackComplete = false;
        }

        /// <summary>
        /// Starts the animation with a name; a name the sprite lacks stops playback (IsPlaybackComplete
        /// turns true) and leaves the frame shown as it was.
        /// </summary>
        public void PlayAnimation(string name)
        {
            int index = Animations.FindIndex(animation => animation.Name == name);
            if (index == -1)
            {
                currentAnimation = -1;
                frameTime = 0;
                isPlaybackComplete = true;
                return;
            }
            PlayAnimation(index);
        }

        /// <summary>
        /// Jumps to the current animation's last frame and ends its playback.
        /// </summary>
        public void AdvanceToEnd()
        {
            Animation animation = CurrentAnimation;
            if (animation != null)
            {
                currentFrame = PlayReversed ? animation.StartingFrame : animation.EndingFrame;
            }
            frameTime = 0;
            isPlaybackComplete = true;
        }

        /// <summary>
        /// Advances playback by elapsed seconds: each frame shows for the animation's Interval
        /// milliseconds; a looping animation starts over, any other stops on its last frame.
        /// </summary>
        public void UpdateAnimation(float elapsedSeconds)
        {
            Animation animation = CurrentAnimation;
            if (animation == null || isPlaybackComplete)
            {
                return;
            }
            float interval = Math.Max(animation.Interval, 1) / 1000f;
            frameTime += elapsedSeconds;
            while (frameTime >= interval && !isPlaybackComplete)
            {
                frameTime -= interval;
                int lastFrame = PlayReversed ? animation.StartingFrame : animation.EndingFrame;
                if (currentFrame == lastFrame)
                {
                    if (animation.IsLoop)
                    {
                        currentFrame = PlayReversed ? animation.EndingFrame : animation.StartingFrame;
                    }
                    else
                    {
                        isPlaybackComplete = true;
                    }
                }
                else
                {
                    currentFrame += PlayReversed ? -1 : 1;
                }
            }
        }

        /// <summary>
        /// Draws the current frame at a position and layer depth, mirrored when IsFlipped.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Vector2 position, float layerDepth)
        {
            Draw(spriteBatch, position, layerDepth, IsFlipped ? SpriteEffects.FlipHorizontally : SpriteEffects.None);
        }

        /// <summary>
        /// Draws the current frame at a position and layer depth with the given sprite effects
        /// (IsFlipped is not applied).
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Vector2 position, float layerDepth, SpriteEffects spriteEffect)
        {
            Texture2D sheet = Texture;
            if (sheet == null || FrameDimensions.X <= 0 || FrameDimensions.Y <= 0)
            {
                return;
            }
            int framesPerRow = Math.Max(FramesPerRow, 1);
            int frameIndex = Math.Max(currentFrame - 1, 0);
            Rectangle source = new Rectangle(
                frameIndex % framesPerRow * FrameDimensions.X,
                frameIndex / framesPerRow * FrameDimensions.Y,
                FrameDimensions.X,
                FrameDimensions.Y);
            Vector2 origin = SourceOffset;
            if (IsCentered)
            {
                origin += new Vector2(FrameDimensions.X / 2f, FrameDimensions.Y / 2f);
            }
            spriteBatch.Draw(sheet, position, source, GetTint(), 0f, origin, 1f, spriteEffect, layerDepth);
        }

        /// <summary>
        /// Color, tinted by the Chroma hue when Chroma is set.
        /// </summary>
        private Color GetTint()
        {
            if (Chroma <= 0)
            {
                return Color;
            }
            // A half-saturated colour of hue Chroma (0 red, 2 green, 4 blue) multiplies Color.
            float hue = Chroma % 6f;
            float x = 1 - Math.Abs(hue % 2 - 1);
            Vector3 rgb;
            if (hue < 1) rgb = new Vector3(1, x, 0);
            else if (hue < 2) rgb = new Vector3(x, 1, 0);
            else if (hue < 3) rgb = new Vector3(0, 1, x);
            else if (hue < 4) rgb = new Vector3(0, x, 1);
            else if (hue < 5) rgb = new Vector3(x, 0, 1);
            else rgb = new Vector3(1, 0, x);
            rgb = (rgb + Vector3.One) / 2;
            return new Color(Color.R * rgb.X / 255f, Color.G * rgb.Y / 255f, Color.B * rgb.Z / 255f, Color.A / 255f);
        }

        /// <summary>
        /// Width of one frame.
        /// </summary>
        public int FrameDimensionsX()
        {
            return FrameDimensions.X;
        }

        /// <summary>
        /// Height of one frame.
        /// </summary>
        public int FrameDimensionsY()
        {
            return FrameDimensions.Y;
        }

        /// <summary>
        /// A copy with its own animations and playback state.
        /// </summary>
        public object Clone()
        {
            AnimatingSprite copy = (AnimatingSprite)MemberwiseClone();
            copy.Animations = new List<Animation>();
            foreach (Animation animation in Animations)
            {
                copy.Animations.Add(new Animation(animation.Name, animation.StartingFrame, animation.EndingFrame, animation.Interval, animation.IsLoop));
            }
            return copy;
        }
    }
}
