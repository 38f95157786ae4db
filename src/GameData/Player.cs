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
        /// Experience gathered in total (it is not reset at a level-up).
        /// </summary>
        [ContentSerializer(Optional = true)]
        public int Experience { get; set; }

        /// <summary>
        /// The total Experience at which the player reaches CharacterLevel + 1.
        /// </summary>
        [ContentSerializerIgnore]
        public int ExperienceForNextLevel
        {
            get { return Balance.ExperienceForLevel(CharacterLevel + 1); }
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
            get { return LazyContent.Load(ref activePortraitTexture, ActivePortraitTextureName); }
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
            get { return LazyContent.Load(ref inactivePortraitTexture, InactivePortraitTextureName); }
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
            get { return LazyContent.Load(ref unselectablePortraitTexture, UnselectablePortraitTextureName); }
            set { unselectablePortraitTexture = value; }
        }

        /// <summary>
        /// Gear-space names of the equipment a new game starts with.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<string> InitialEquipmentContentNames { get; set; } = new List<string>();

        /// <summary>
        /// A fresh player made from this one (a content-loaded, shared asset): the content members
        /// are copied, the sprites cloned so their playback is its own, and the run-time state
        /// (skills, levels, equipment, status, experience) starts empty.
        /// </summary>
        public Player Clone()
        {
            Player copy = new Player();
            copy.Name = Name;
            copy.AssetName = AssetName;
            copy.Direction = Direction;
            copy.MapSprite = MapSprite == null ? null : (AnimatingSprite)MapSprite.Clone();
            copy.WalkingSprite = WalkingSprite == null ? null : (AnimatingSprite)WalkingSprite.Clone();
            copy.CombatSprite = CombatSprite == null ? null : (AnimatingSprite)CombatSprite.Clone();
            copy.ShadowTextureName = ShadowTextureName;
            copy.ShadowTexture = ShadowTexture;
            copy.CharacterClassContentName = CharacterClassContentName;
            copy.CharacterClass = CharacterClass;
            copy.CharacterLevel = CharacterLevel;
            copy.SkillSeed = SkillSeed;
            copy.PinnedSkills = new List<string>(PinnedSkills ?? new List<string>());
            copy.ActivePortraitTextureName = ActivePortraitTextureName;
            copy.InactivePortraitTextureName = InactivePortraitTextureName;
            copy.UnselectablePortraitTextureName = UnselectablePortraitTextureName;
            copy.ActivePortraitTexture = ActivePortraitTexture;
            copy.InactivePortraitTexture = InactivePortraitTexture;
            copy.UnselectablePortraitTexture = UnselectablePortraitTexture;
            copy.InitialEquipmentContentNames = new List<string>(InitialEquipmentContentNames ?? new List<string>());
            return copy;
        }
    }
}
