using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A kind of monster: its races, class, spawn weights and the equipment it may carry.
    /// </summary>
    public class MonsterType
    {
        /// <summary>
        /// Every monster type, loaded by LoadMonsterTypes.
        /// </summary>
        public static MonsterType[] MonsterTypes { get; private set; }

        /// <summary>
        /// Loads every monster type (the MonsterType[] asset "MonsterTypes\MonsterTypes") into MonsterTypes.
        /// </summary>
        public static void LoadMonsterTypes(ContentManager contentManager)
        {
            MonsterTypes = contentManager.Load<MonsterType[]>("MonsterTypes\\MonsterTypes");
        }

        /// <summary>
        /// The class part of a monster's name.
        /// </summary>
        public string ClassDisplayName { get; set; }

        /// <summary>
        /// A shorter ClassDisplayName for buttons.
        /// </summary>
        public string ShortName { get; set; }

        /// <summary>
        /// The race part of a monster's name, per race.
        /// </summary>
        public string[] RaceNames { get; set; }

        /// <summary>
        /// Shorter race names for buttons, per race; entries may be empty.
        /// </summary>
        public string[] ShortRaceNames { get; set; }

        /// <summary>
        /// The combat sprite of each race.
        /// </summary>
        public AnimatingSprite[] CharacterSprites { get; set; }

        /// <summary>
        /// Asset name of the character class, loaded into CharacterClass when first used.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string CharacterClassContentName { get; set; }

        private CharacterClass characterClass;

        /// <summary>
        /// The class monsters of this type level in.
        /// </summary>
        [ContentSerializerIgnore]
        public CharacterClass CharacterClass
        {
            get { return LazyContent.Load(ref characterClass, CharacterClassContentName); }
            set { characterClass = value; }
        }

        /// <summary>
        /// Lowest level the type appears at.
        /// </summary>
        public int MinLevel { get; set; }

        /// <summary>
        /// Spawn weight at MinLevel.
        /// </summary>
        public int Weight { get; set; }

        /// <summary>
        /// Spawn weight added per level above MinLevel.
        /// </summary>
        public int WeightPerLevel { get; set; }

        /// <summary>
        /// Levels above MinLevel after which the spawn weight stops growing.
        /// </summary>
        public int WeightMaxLevels { get; set; }

        /// <summary>
        /// Multiplier from the floor level to the monster's level.
        /// </summary>
        public double LevelBase { get; set; }

        /// <summary>
        /// The weight of each skill set when levelling.
        /// </summary>
        public int[] SkillSetWeights { get; set; }

        /// <summary>
        /// Gear-space names of the equipment the type may carry.
        /// </summary>
        public string[] EquipmentTypes { get; set; }

        /// <summary>
        /// Chance of carrying each equipment type at MinLevel.
        /// </summary>
        public double[] EquipRate { get; set; }

        /// <summary>
        /// Chance added per level, per equipment type.
        /// </summary>
        public double[] EquipRatePerLevel { get; set; }

        /// <summary>
        /// Levels after which each chance stops growing.
        /// </summary>
        public int[] EquipRateMaxLevels { get; set; }

        /// <summary>
        /// Lowest gear level, as a factor of the monster's level.
        /// </summary>
        public double MinWeaponLevel { get; set; }

        /// <summary>
        /// Added to MinWeaponLevel per level.
        /// </summary>
        public double MinWeaponLevelPerLevel { get; set; }

        /// <summary>
        /// Levels after which MinWeaponLevel stops growing.
        /// </summary>
        public int MinWeaponLevelMaxLevels { get; set; }

        /// <summary>
        /// Highest gear level, as a factor of the monster's level.
        /// </summary>
        public double MaxWeaponLevel { get; set; }

        /// <summary>
        /// Added to MaxWeaponLevel per level.
        /// </summary>
        public double MaxWeaponLevelPerLevel { get; set; }

        /// <summary>
        /// Levels after which MaxWeaponLevel stops growing.
        /// </summary>
        public int MaxWeaponLevelMaxLevels { get; set; }

        /// <summary>
        /// Lowest gear power, as a factor of the monster's level.
        /// </summary>
        public double MinPower { get; set; }

        /// <summary>
        /// Added to MinPower per level.
        /// </summary>
        public double MinPowerPerLevel { get; set; }

        /// <summary>
        /// Levels after which MinPower stops growing.
        /// </summary>
        public int MinPowerMaxLevels { get; set; }

        /// <summary>
        /// Highest gear power, as a factor of the monster's level.
        /// </summary>
        public double MaxPower { get; set; }

        /// <summary>
        /// Added to MaxPower per level.
        /// </summary>
        public double MaxPowerPerLevel { get; set; }

        /// <summary>
        /// Levels after which MaxPower stops growing.
        /// </summary>
        public int MaxPowerMaxLevels { get; set; }
    }
}
