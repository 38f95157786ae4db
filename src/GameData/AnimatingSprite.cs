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
            get
            {
                if (texture == null && !string.IsNullOrEmpty(TextureName))
                {
                    texture = GearGenerator.ContentManager.Load<Texture2D>(TextureName);
                }
                return texture;
            }
            set { texture = value; }
        }

        /// <summary>
        /// Size of one frame in pixels.
        /// </summary>
        public Point FrameDimensions { get; set; }

        /// <summary>
        /// Frames on each row of the sheet.
        /// </summary>
        public int FramesPerRow { get; set; }

        /// <summary>
        /// Offset of the frame's anchor from the draw position.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public Vector2 SourceOffset { get; set; }

        /// <summary>
        /// Tint the sprite is drawn with.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public Color Color { get; set; }

        /// <summary>
        /// Hue shift the sprite is drawn with (0-6).
        /// </summary>
        [ContentSerializer(Optional = true)]
        public float Chroma { get; set; }

        /// <summary>
        /// Whether the sprite is drawn mirrored.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public bool IsFlipped { get; set; }

        /// <summary>
        /// Whether the draw position is the frame's centre.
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
        /// Whether the current animation has reached its end.
        /// </summary>
        [ContentSerializerIgnore]
        public bool IsPlaybackComplete
        {
            get { throw new NotImplementedException("[data]"); }
        }

        /// <summary>
        /// Whether the current animation loops.
        /// </summary>
        [ContentSerializerIgnore]
        public bool isLoop
        {
            get { throw new NotImplementedException("[data]"); }
        }

        /// <summary>
        /// Adds an animation.
        /// </summary>
        public void AddAnimation(Animation animation)
        {
            Animations.Add(animation);
        }

        /// <summary>
        /// Starts the animation at an index.
        /// </summary>
        public void PlayAnimation(int index)
        {
            throw new NotImplementedException("[data]");
        }

        /// <summary>
        /// Starts the animation with a name.
        /// </summary>
        public void PlayAnimation(string name)
        {
            throw new NotImplementedException("[data]");
        }

        /// <summary>
        /// Jumps to the current animation's last frame.
        /// </summary>
        public void AdvanceToEnd()
        {
            throw new NotImplementedException("[data]");
        }

        /// <summary>
        /// Advances playback by elapsed seconds.
        /// </summary>
        public void UpdateAnimation(float elapsedSeconds)
        {
            throw new NotImplementedException("[data]");
        }

        /// <summary>
        /// Draws the current frame at a position and layer depth.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Vector2 position, float layerDepth)
        {
            throw new NotImplementedException("[data]");
        }

        /// <summary>
        /// Draws the current frame at a position and layer depth with sprite effects.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Vector2 position, float layerDepth, SpriteEffects spriteEffect)
        {
            throw new NotImplementedException("[data]");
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
            throw new NotImplementedException("[data]");
        }
    }
}
