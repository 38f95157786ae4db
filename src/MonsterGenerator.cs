/*
 * Builds a monster deterministically from a seed and a dungeon level. A per-level table of type
 * weights is kept in static fields and rebuilt only when the level differs from the last call. One
 * Random seeded from the argument drives, in a fixed order, the choice of type, race, tint, skill
 * seed, leveling order and equipment. Skills come from a second Random chain seeded by SkillSeed,
 * and gear is created through GearGenerator with a derived level, seed and power.
 */
using InfiniteCave.GameData;
using Microsoft.Xna.Framework.Content;
using System;
using System.Linq;

namespace InfiniteCave
{
    class MonsterGenerator
    {
        static int CurrentLevel;
        static int[] MonsterWeights;

        public static InfiniteCave.GameData.Monster GenerateMonster(int seed, int level, ContentManager contentManager)
        {
            // Weights depend only on level, so consecutive calls at the same level reuse the
            // cached array.
            if (level != CurrentLevel)
            {
                MonsterWeights = new int[MonsterType.MonsterTypes.Length];
                for (int i = 0; i < MonsterType.MonsterTypes.Length; i++)
                {
                    if (MonsterType.MonsterTypes[i].MinLevel <= level)
                    {
                        // Weight grows per level above MinLevel up to a cap. For example, Weight
                        // 10, MinLevel 3, WeightMaxLevels 5 and WeightPerLevel 2 give 10 + min(7,
                        // 5) * 2 = 20 at level 10. Types whose MinLevel is above the level get 0
                        // and can't be picked.
                        MonsterWeights[i] = MonsterType.MonsterTypes[i].Weight + Math.Min(level - MonsterType.MonsterTypes[i].MinLevel, MonsterType.MonsterTypes[i].WeightMaxLevels) * MonsterType.MonsterTypes[i].WeightPerLevel;
                    }
                    else
                    {
                        MonsterWeights[i] = 0;
                    }
                }
                CurrentLevel = level;
            }

            // Every draw below comes from this one sequence, so adding, removing or reordering a
            // draw changes every later result for the same seed.
            Random rnd = new Random(seed);
            MonsterType type = MonsterType.MonsterTypes[GeneratorHelper.WeightedPick(MonsterWeights, rnd)];

            int race = rnd.Next(type.RaceNames.Length);

            GameData.Monster monster = new GameData.Monster();

            monster.Name = type.RaceNames[race] + " " + type.ClassDisplayName;
            monster.AssetName = type.RaceNames[race] + type.ClassDisplayName;

            monster.CombatSprite = type.CharacterSprites[race];
            // Gives a tint value in the range [0, 6).
            monster.CombatSprite.Chroma = (float)(rnd.NextDouble() * 6);

            monster.AddStandardCharacterCombatAnimations();

            monster.ResetAnimation(false);

            // Math.Round here rounds midpoints to even: level 7 with LevelBase 1.5 gives 10.5,
            // which becomes 10.
            monster.CharacterLevel = type.LevelBase == 1 ? level : (int)Math.Round(level * type.LevelBase, 0);
            monster.expAmount = (int)Balance.MonsterExp(monster.CharacterLevel) * 4;
            // The cast happens before the division, so this is integer division: a gold value of
            // 119.9 becomes 119 / 60 = 1.
            monster.goldAmount = (int)Balance.MonsterGold(monster.CharacterLevel) / 60;

            monster.ShadowTexture = contentManager.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Textures\\Characters\\CharacterShadow");
            monster.CharacterClass = type.CharacterClass;
            monster.Type = type;
            monster.Race = race;

            monster.SkillSeed = rnd.Next();
            monster.LoadSkills(false);

            // Adds one weighted skill-set choice for each level after the first, giving
            // CharacterLevel - 1 choices.
            for (int i = 1; i < monster.CharacterLevel; i++)
            {
                monster.LevelingOrder.AddLevel(GeneratorHelper.WeightedPick(type.SkillSetWeights, rnd));
            }

            // The skill chain runs on its own Random from SkillSeed, so skill rolls don't consume
            // draws from rnd.
            Random rndS = new Random(monster.SkillSeed);
            for (int i = 1; i < monster.CharacterLevel; i++)
            {
                // Skips as many draws as the value stored at this position, so each level's skill
                // seed depends on the leveling order.
                for (int j = 0; j < monster.LevelingOrder[i]; j++)
                {
                    rndS.Next();
                }
                Random r = new Random(rndS.Next());
                // The chain is reseeded from r at every level, so each level's state depends on
                // all earlier levels.
                rndS = new Random(r.Next());
                r.Next();
                monster.AddSkill(LevelGenerator.GenerateNewSkill(monster.CharacterClass.SkillSets[monster.LevelingOrder[i]], r.Next(), monster, i));
            }

            // Each of these four bounds grows linearly with levels above the type's MinLevel,
            // capped by its own MaxLevels field.
            double minWeaponLevel = type.MinWeaponLevel + type.MinWeaponLevelPerLevel * Math.Min(level - type.MinLevel, type.MinWeaponLevelMaxLevels);
            double maxWeaponLevel = type.MaxWeaponLevel + type.MaxWeaponLevelPerLevel * Math.Min(level - type.MinLevel, type.MaxWeaponLevelMaxLevels);
            double minPower = type.MinPower + type.MinPowerPerLevel * Math.Min(level - type.MinLevel, type.MinPowerMaxLevels);
            double maxPower = type.MaxPower + type.MaxPowerPerLevel * Math.Min(level - type.MinLevel, type.MaxPowerMaxLevels);
            for (int i = 0; i < type.EquipmentTypes.Length; i++)
            {
                if (rnd.NextDouble() < type.EquipRate[i] + Math.Min(level - type.MinLevel, type.EquipRateMaxLevels[i]) * type.EquipRatePerLevel[i])
                {
                    // Arguments are evaluated left to right, so rnd gives the level fraction
                    // first, then the gear seed, then the power fraction. Gear level is
                    // CharacterLevel times a value between the min and max bounds, rounded and
                    // kept at 1 or more; power is truncated to an int.
                    monster.Equip(GearGenerator.GenerateGear(type.EquipmentTypes[i], Math.Max((int)Math.Round(monster.CharacterLevel * (minWeaponLevel + (maxWeaponLevel - minWeaponLevel) * rnd.NextDouble()), 0), 1), rnd.Next(), (int)(monster.CharacterLevel * (minPower + (maxPower - minPower) * rnd.NextDouble()))));
                }
            }

            return monster;
        }
    }
}
