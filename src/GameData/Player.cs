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
        /// Asset name of the active portrait.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string ActivePortraitTextureName { get; set; }

        private Texture2D activePortraitTexture;

        /// <summary>
        /// Portrait shown when the player is the active one.
        /// </summary>
        [ContentSerializerIgnore]
        public Texture2D ActivePortraitTexture
        {
            get
            {
                if (activePortraitTexture == null && !string.IsNullOrEmpty(ActivePortraitTextureName))
                {
                    activePortraitTexture = GearGenerator.ContentManager.Load<Texture2D>(ActivePortraitTextureName);
                }
                return activePortraitTexture;
            }
            set { activePortraitTexture = value; }
        }

        /// <summary>
        /// Asset name of the inactive portrait.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string InactivePortraitTextureName { get; set; }

        private Texture2D inactivePortraitTexture;

        /// <summary>
        /// Portrait shown when the player is not the active one.
        /// </summary>
        [ContentSerializerIgnore]
        public Texture2D InactivePortraitTexture
        {
            get
            {
                if (inactivePortraitTexture == null && !string.IsNullOrEmpty(InactivePortraitTextureName))
                {
                    inactivePortraitTexture = GearGenerator.ContentManager.Load<Texture2D>(InactivePortraitTextureName);
                }
                return inactivePortraitTexture;
            }
            set { inactivePortraitTexture = value; }
        }

        /// <summary>
        /// Asset name of the unselectable portrait.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string UnselectablePortraitTextureName { get; set; }

        private Texture2D unselectablePortraitTexture;

        /// <summary>
        /// Portrait shown when the player cannot be selected.
        /// </summary>
        [ContentSerializerIgnore]
        public Texture2D UnselectablePortraitTexture
        {
            get
            {
                if (unselectablePortraitTexture == null && !string.IsNullOrEmpty(UnselectablePortraitTextureName))
                {
                    unselectablePortraitTexture = GearGenerator.ContentManager.Load<Texture2D>(UnselectablePortraitTextureName);
                }
                return unselectablePortraitTexture;
            }
            set { unselectablePortraitTexture = value; }
        }

        /// <summary>
        /// Gear-space names of the equipment a new game starts with.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<string> InitialEquipmentContentNames { get; set; } = new List<string>();
    }
}
