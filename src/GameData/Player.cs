using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A member of the player's party.
    /// </summary>
    public class Player : FightingCharacter
    {
        /// <summary>
        /// Experience gathered.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public int Experience { get; set; }

        /// <summary>
        /// The experience needed to reach the next level.
        /// </summary>
        [ContentSerializerIgnore]
        public int ExperienceForNextLevel
        {
            get { throw new NotImplementedException("[data]"); }
        }

        /// <summary>
        /// Names of the skills pinned to the combat buttons.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<string> PinnedSkills { get; set; } = new List<string>();

        /// <summary>
        /// Portrait shown when the player is the active one.
        /// </summary>
        [ContentSerializerIgnore]
        public Texture2D ActivePortraitTexture { get; set; }

        /// <summary>
        /// Portrait shown when the player is not the active one.
        /// </summary>
        [ContentSerializerIgnore]
        public Texture2D InactivePortraitTexture { get; set; }

        /// <summary>
        /// Portrait shown when the player cannot be selected.
        /// </summary>
        [ContentSerializerIgnore]
        public Texture2D UnselectablePortraitTexture { get; set; }

        /// <summary>
        /// Gear-space names of the equipment a new game starts with.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<string> InitialEquipmentContentNames { get; set; } = new List<string>();
    }
}
