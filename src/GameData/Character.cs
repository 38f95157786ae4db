using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// Anyone who stands on a map: the party's players, monsters and quest NPCs.
    /// </summary>
    public class Character
    {
        /// <summary>
        /// What a character is doing, on the map and in combat.
        /// </summary>
        public enum CharacterState
        {
            Still,
            Walking,
            Normal,
            Waiting,
            Readying,
            Casting,
            Hit,
            Dead
        }

        /// <summary>
        /// The name shown in menus, dialogue and combat.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The content name this character is saved and counted under.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string AssetName { get; set; }

        /// <summary>
        /// What the character is doing right now.
        /// </summary>
        [ContentSerializerIgnore]
        public CharacterState State { get; set; }

        /// <summary>
        /// The way the character faces on the map.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public Direction Direction { get; set; }

        /// <summary>
        /// The sprite drawn on the map while standing.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public AnimatingSprite MapSprite { get; set; }

        /// <summary>
        /// The sprite drawn on the map while walking; null uses MapSprite.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public AnimatingSprite WalkingSprite { get; set; }

        /// <summary>
        /// Asset name of the map shadow.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string ShadowTextureName { get; set; }

        private Texture2D shadowTexture;

        /// <summary>
        /// The shadow drawn under the character on the map.
        /// </summary>
        [ContentSerializerIgnore]
        public Texture2D ShadowTexture
        {
            get { return LazyContent.Load(ref shadowTexture, ShadowTextureName); }
            set { shadowTexture = value; }
        }

        /// <summary>
        /// Sets State to Walking or Still and plays the map animation for Direction on the sprite
        /// drawn in that state: "Walk" or "Idle" followed by the direction ("WalkUp", "IdleDown", ...),
        /// else plain "Walk"/"Idle", else the sprite's first animation. An animation already
        /// playing is left running, so this can be called every frame.
        /// </summary>
        public void ResetAnimation(bool isMoving)
        {
            State = isMoving ? CharacterState.Walking : CharacterState.Still;
            AnimatingSprite sprite = isMoving && WalkingSprite != null ? WalkingSprite : MapSprite;
            if (sprite == null || sprite.Animations.Count == 0)
            {
                return;
            }
            string baseName = isMoving ? "Walk" : "Idle";
            int index = sprite.Animations.FindIndex(animation => animation.Name == baseName + Direction);
            if (index == -1)
            {
                index = sprite.Animations.FindIndex(animation => animation.Name == baseName);
            }
            if (index == -1)
            {
                index = 0;
            }
            if (sprite.CurrentAnimation != sprite.Animations[index])
            {
                sprite.PlayAnimation(index);
            }
        }
    }
}
