using System;
using System.Collections.Generic;
using System.Linq;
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
            get { return LazyContent.Load(ref characterClass, CharacterClassContentName); }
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
        /// The base statistics last calculated, and the number of levels they were calculated for.
        /// </summary>
        private int[] baseStatistics;
        private int baseStatisticsLevels = -1;

        /// <summary>
        /// Builds the skill list: the shared Attack (Skill.BaseSkills[0], the very instance combat
        /// compares against); with includeLevels, also the skills of every level in LevelingOrder,
        /// generated from SkillSeed exactly as the level-up screen offered them.
        /// </summary>
        public void LoadSkills(bool includeLevels)
        {
            Skills.Clear();
            if (Skill.BaseSkills != null && Skill.BaseSkills.Length > 0)
            {
                Skills.Add(Skill.BaseSkills[0]);
            }
            if (!includeLevels)
            {
                return;
            }
            List<int[]> seeds = GetLevelSeeds();
            for (int i = 0; i < seeds.Count; i++)
            {
                SkillSet skillSet = CharacterClass.SkillSets[LevelingOrder[i + 1]];
                AddSkill(LevelGenerator.GenerateNewSkill(skillSet, seeds[i][1], this, i + 1));
            }
        }

        /// <summary>
        /// Adds a skill; a raised level of a skill already known (same Basis, Level above 0)
        /// replaces that skill instead.
        /// </summary>
        public void AddSkill(Skill skill)
        {
            if (skill.Level > 0 && skill.Basis != null)
            {
                int index = Skills.FindIndex(known => known.Basis != null && known.Basis.Equals(skill.Basis));
                if (index != -1)
                {
                    Skills[index] = skill;
                    return;
                }
            }
            Skills.Add(skill);
        }

        /// <summary>
        /// Recomputes the base statistics: the class's BaseStatistics (Balance.BASE_STATISTICS when
        /// it names none) plus, for every level in LevelingOrder, the chosen skill set's
        /// StatLevel increases, drawn from the same seed the level-up screen showed them with.
        /// </summary>
        public void CalculateBaseStatistics()
        {
            int[] stats = new int[BasicStatNames.Names.Length];
            int[] start = CharacterClass != null && CharacterClass.BaseStatistics != null ? CharacterClass.BaseStatistics : Balance.BASE_STATISTICS;
            for (int i = 0; i < stats.Length && i < start.Length; i++)
            {
                stats[i] = start[i];
            }
            List<int[]> seeds = GetLevelSeeds();
            for (int i = 0; i < seeds.Count; i++)
            {
                StatLevel statLevel = CharacterClass.SkillSets[LevelingOrder[i + 1]].StatLevel;
                if (statLevel != null)
                {
                    int[] increases = statLevel.CalculateStatLevel(seeds[i][0]);
                    for (int j = 0; j < stats.Length; j++)
                    {
                        stats[j] += increases[j];
                    }
                }
            }
            AdjustBaseStatistics(stats);
            baseStatistics = stats;
            baseStatisticsLevels = LevelingOrder.Levels.Count;
        }

        /// <summary>
        /// Lets a kind of character change its freshly calculated base statistics.
        /// </summary>
        protected virtual void AdjustBaseStatistics(int[] stats)
        {
        }

        /// <summary>
        /// The base statistics, indexed like BasicStatNames.Names; calculated when missing or when
        /// the number of levels changed since.
        /// </summary>
        public int[] GetBaseStatistics()
        {
            if (baseStatistics == null || baseStatisticsLevels != LevelingOrder.Levels.Count)
            {
                CalculateBaseStatistics();
            }
            return baseStatistics;
        }

        /// <summary>
        /// The stat seed ([0]) and skill seed ([1]) of every level in LevelingOrder, in order. They
        /// follow the chain LevelGenerator.GenerateLevelDescriptions uses: at each level the
        /// generator skips one draw per skill set before the chosen one, the chosen set's draw
        /// seeds that level's generator (whose first draw seeds the next level's chain, the second
        /// the stats and the third the skill).
        /// </summary>
        private List<int[]> GetLevelSeeds()
        {
            List<int[]> seeds = new List<int[]>();
            Random chain = new Random(SkillSeed);
            for (int level = 1; level <= LevelingOrder.Levels.Count; level++)
            {
                for (int j = 0; j < LevelingOrder[level]; j++)
                {
                    chain.Next();
                }
                Random levelRandom = new Random(chain.Next());
                chain = new Random(levelRandom.Next());
                int statSeed = levelRandom.Next();
                int skillSeed = levelRandom.Next();
                seeds.Add(new int[] { statSeed, skillSeed });
            }
            return seeds;
        }

        /// <summary>
        /// The equipped weapon, or null when unarmed.
        /// </summary>
        public Weapon GetEquippedWeapon()
        {
            return EquippedEquipment.OfType<Weapon>().FirstOrDefault();
        }

        /// <summary>
        /// Equips a piece of equipment, replacing what was in its slot; anything that is not
        /// equipment (or null) is ignored.
        /// </summary>
        public void Equip(Gear gear)
        {
            Equipment displaced;
            Equip(gear as Equipment, out displaced);
        }

        /// <summary>
        /// Equips a piece of equipment in its slot (one weapon; one armor piece per ArmorSlot) and
        /// gives back the piece it displaced, or null. The new piece takes the displaced one's
        /// place in EquippedEquipment, so the equipped order is kept.
        /// </summary>
        public void Equip(Equipment equipment, out Equipment displaced)
        {
            displaced = null;
            if (equipment == null)
            {
                return;
            }
            int index = EquippedEquipment.FindIndex(worn => SameSlot(worn, equipment));
            if (index == -1)
            {
                EquippedEquipment.Add(equipment);
                return;
            }
            displaced = EquippedEquipment[index];
            EquippedEquipment[index] = equipment;
        }

        /// <summary>
        /// Takes off a piece of equipment.
        /// </summary>
        public void Unequip(Equipment equipment)
        {
            int index = EquippedEquipment.FindIndex(worn => ReferenceEquals(worn, equipment));
            if (index == -1)
            {
                index = EquippedEquipment.IndexOf(equipment);
            }
            if (index != -1)
            {
                EquippedEquipment.RemoveAt(index);
            }
        }

        /// <summary>
        /// Whether two pieces are worn in the same slot.
        /// </summary>
        private static bool SameSlot(Equipment first, Equipment second)
        {
            if (first is Weapon && second is Weapon)
            {
                return true;
            }
            Armor firstArmor = first as Armor;
            Armor secondArmor = second as Armor;
            return firstArmor != null && secondArmor != null && firstArmor.Slot == secondArmor.Slot;
        }
    }
}
