using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A character that fights: has a class, a level, skills, equipment and a live status.
    /// </summary>
    public class FightingCharacter : Character
    {
        /// <summary>
        /// Asset name of the character class, loaded into CharacterClass when first used.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string CharacterClassContentName { get; set; }

        private CharacterClass characterClass;

        /// <summary>
        /// The class whose skill sets this character levels in.
        /// </summary>
        [ContentSerializerIgnore]
        public CharacterClass CharacterClass
        {
            get
            {
                if (characterClass == null && !string.IsNullOrEmpty(CharacterClassContentName))
                {
                    characterClass = GearGenerator.ContentManager.Load<CharacterClass>(CharacterClassContentName);
                }
                return characterClass;
            }
            set { characterClass = value; }
        }

        /// <summary>
        /// The character's level.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public int CharacterLevel { get; set; }

        /// <summary>
        /// Live values (HP, MP, EN, ...) kept between fights; null until first calculated.
        /// </summary>
        [ContentSerializerIgnore]
        public CurrentStatus CurrentStatus { get; set; }

        /// <summary>
        /// Whether the character is down.
        /// </summary>
        [ContentSerializerIgnore]
        public bool IsDeadOrDying { get; set; }

        /// <summary>
        /// The skills the character knows.
        /// </summary>
        [ContentSerializerIgnore]
        public List<Skill> Skills { get; } = new List<Skill>();

        /// <summary>
        /// The seed the per-level skill choices are drawn from.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public int SkillSeed { get; set; }

        /// <summary>
        /// The skill set chosen at each level gained.
        /// </summary>
        [ContentSerializerIgnore]
        public LevelingOrder LevelingOrder { get; } = new LevelingOrder();

        /// <summary>
        /// The equipment worn, in equipped order.
        /// </summary>
        [ContentSerializerIgnore]
        public List<Equipment> EquippedEquipment { get; } = new List<Equipment>();

        /// <summary>
        /// The sprite drawn in combat.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public AnimatingSprite CombatSprite { get; set; }

        /// <summary>
        /// Builds the starting skill list; true also rebuilds the skills of the levels in LevelingOrder.
        /// </summary>
        public void LoadSkills(bool includeLevels)
        {
            throw new NotImplementedException("[data]");
        }

        /// <summary>
        /// Adds a skill to the character.
        /// </summary>
        public void AddSkill(Skill skill)
        {
            throw new NotImplementedException("[data]");
        }

        /// <summary>
        /// Recomputes the base statistics after a level change.
        /// </summary>
        public void CalculateBaseStatistics()
        {
            throw new NotImplementedException("[data]");
        }

        /// <summary>
        /// The base statistics, indexed like BasicStatNames.Names.
        /// </summary>
        public int[] GetBaseStatistics()
        {
            throw new NotImplementedException("[data]");
        }

        /// <summary>
        /// The equipped weapon, or null when unarmed.
        /// </summary>
        public Weapon GetEquippedWeapon()
        {
            throw new NotImplementedException("[data]");
        }

        /// <summary>
        /// Equips a piece of equipment, replacing what was in its slot.
        /// </summary>
        public void Equip(Gear gear)
        {
            throw new NotImplementedException("[data]");
        }

        /// <summary>
        /// Equips a piece of equipment and gives back the piece it displaced, or null.
        /// </summary>
        public void Equip(Equipment equipment, out Equipment displaced)
        {
            throw new NotImplementedException("[data]");
        }

        /// <summary>
        /// Takes off a piece of equipment.
        /// </summary>
        public void Unequip(Equipment equipment)
        {
            throw new NotImplementedException("[data]");
        }
    }
}
