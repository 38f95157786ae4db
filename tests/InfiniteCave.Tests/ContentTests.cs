/*
 * Runs the generators and data classes against the game's real built content, reached through the
 * GameFixture that xUnit shares across the "Game" collection, whose tests don't run in parallel
 * with each other. The tests check that startup loading filled the static tables. They also check
 * that monsters, gear, materials, skills, level-ups, floors, chests and stores come out within
 * their rules. The last checks are that gear rebuilt from its asset name equals the original and
 * that changing a cloned map leaves the loaded one as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InfiniteCave.GameData;
using InfiniteCave.Tools;
using Microsoft.Xna.Framework;
using Xunit;

namespace InfiniteCave.Tests
{
    /// <summary>
    /// The generators and the data model through the real built content.
    /// </summary>
    [Collection("Game")]
    public class ContentTests
    {
        /// <summary>
        /// Shared fixture; its Content manager loads the assets each test reads.
        /// </summary>
        private readonly GameFixture fixture;

        public ContentTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void EveryAssetTheGameLoadsAtStartLoaded()
        {
            // Nothing here loads these tables, so the test passes only if they were already filled
            // before it ran.
            Assert.NotEmpty(MonsterType.MonsterTypes);
            Assert.True(Skill.BaseSkills.Length > 4);
            Assert.Equal("Attack", Skill.BaseSkills[0].Name);
            Assert.True(SkillEffect.NormalStatusEffects.ContainsKey("Death"));
            Assert.NotNull(SkillEffect.BaseSkillEffect);
            Assert.NotNull(ChestGenerator.ChestGeneratorInfo);
            Assert.NotEmpty(BattleAnimation.SkillAnimations);
            Assert.NotNull(BattleAnimation.DamageCombatEffectTexture);
            Assert.NotNull(TileEngine.MovementArrow);

            GameStartDescription start = fixture.Content.Load<GameStartDescription>("MainGameDescription");
            Assert.Equal(4, start.PlayerContentNames.Count());
        }

        [Fact]
        public void AMonsterGeneratedAtALevelHasItsSkillsAndGear()
        {
            // Twenty monsters from seeds 1 to 20, all at level 4.
            List<Monster> monsters = Enumerable.Range(1, 20).Select(seed => MonsterGenerator.GenerateMonster(seed, 4, fixture.Content)).ToList();

            foreach (Monster monster in monsters)
            {
                Assert.Equal(4, monster.CharacterLevel);
                // Assert.Same requires the very Attack instance from BaseSkills, not an equal
                // copy, and the count check below means one skill per level, 4 here.
                Assert.Same(Skill.BaseSkills[0], monster.Skills[0]);
                Assert.Equal(monster.CharacterLevel, monster.Skills.Count);
                Assert.NotNull(monster.CombatSprite.Texture);
            }
            // Gear is worn at the type's equip rates.
            Assert.Contains(monsters, monster => monster.EquippedEquipment.Count > 0);
        }

        [Fact]
        public void GearIsRebuiltFromItsAssetName()
        {
            Gear sword = GearGenerator.GenerateGear("GearSpaces\\EquipmentSpaces\\Swords", 3, 11, 2);
            Gear potion = GearGenerator.GenerateGear("GearSpaces\\ItemSpaces\\Potions", 2, 5);

            foreach (Gear gear in new[] { sword, potion })
            {
                // Called with only the asset name, GenerateGear must rebuild an equal piece with
                // the same name and gold value.
                Gear rebuilt = GearGenerator.GenerateGear(gear.AssetName);
                Assert.Equal(gear, rebuilt);
                Assert.Equal(gear.Name, rebuilt.Name);
                Assert.Equal(gear.GoldValue, rebuilt.GoldValue);
                Assert.NotNull(rebuilt.ItemSkill);
            }
            // The swords space gives a Weapon and the potions space an Item.
            Assert.IsType<Weapon>(sword);
            Assert.IsType<Item>(potion);
        }

        [Fact]
        public void EachLevelsMaterialNameIsOneThatLevelAllows()
        {
            foreach (string name in new[] { "Metal", "Wood", "Cloth" })
            {
                Material material = fixture.Content.Load<Material>("GearSpaces\\EquipmentSpaces\\Materials\\" + name);
                for (int level = 1; level <= 25; level++)
                {
                    // At each level from 1 to 25 the picked name must be a base material of that
                    // kind whose MinLevel is at most the level and whose MaxLevel is at least it;
                    // a MaxLevel of -1 sets no upper bound.
                    string picked = MaterialGenerator.GetMaterialName(name, level).MaterialName;
                    Assert.Contains(material.BaseMaterials, m => m.Name == picked && m.MinLevel <= level && (m.MaxLevel == -1 || m.MaxLevel >= level));
                }
            }
        }

        [Fact]
        public void EverySkillSpaceGeneratesSkillsThatCompile()
        {
            string[] classes = { "Warrior", "Mage", "Rogue", "Cleric" };
            foreach (string className in classes)
            {
                CharacterClass characterClass = fixture.Content.Load<CharacterClass>("CharacterClasses\\" + className);
                foreach (SkillSpace skillSpace in characterClass.SkillSets.SelectMany(s => s.SkillSpaces))
                {
                    // Every skill space of every class must give at least one skill, and each
                    // skill must have a main active or a main passive index other than -1.
                    List<Skill> skills = AllSkillGenerator.GenerateAllSkills(skillSpace);
                    Assert.NotEmpty(skills);
                    Assert.All(skills, skill => Assert.True(skill.MainActive != -1 || skill.MainPassive != -1));
                }
            }
        }

        [Fact]
        public void ALevelUpOffersThreeChoicesAndAppliesOne()
        {
            Party party = new Party(fixture.Content.Load<GameStartDescription>("MainGameDescription"), fixture.Content, 3);
            Player player = party.Players[0];
            int skillCount = player.Skills.Count;
            int maximumHealth = player.GetBaseStatistics()[0];
            // Raised to 2 only after the skill count and health at level 1 were read.
            player.CharacterLevel = 2;

            List<LevelDescription> choices = LevelGenerator.GenerateLevelDescriptions(player);
            Assert.Equal(3, choices.Count);

            // Applying the second of the three choices must record exactly one level, whose entry
            // reads 1, the index taken, and add one skill; health at stat index 0 must not drop.
            LevelGenerator.AddLevel(choices[1], player);
            Assert.Single(player.LevelingOrder.Levels);
            Assert.Equal(1, player.LevelingOrder[1]);
            Assert.Equal(skillCount + 1, player.Skills.Count);
            Assert.True(player.GetBaseStatistics()[0] >= maximumHealth);
        }

        [Fact]
        public void GeneratedFloorsHavePortalsChestsAndRandomCombat()
        {
            double mapLevel = 1;
            for (int level = 1; level <= 3; level++)
            {
                // Each floor is built from the previous floor's MapLevel, starting at 1, with seed
                // 100 plus the level, so the checks also cover a chain of floors.
                Map floor = MapGenerator.GenerateMap(level, mapLevel, true, fixture.Content, 100 + level);
                Assert.Equal("LVL" + level, floor.AssetName);
                Assert.NotEmpty(floor.PortalEntries);
                Assert.NotEmpty(floor.ChestEntries);
                Assert.NotNull(floor.RandomCombat);
                Assert.NotEmpty(floor.RandomCombat.Entries);
                Assert.NotNull(floor.Texture);
                mapLevel = floor.MapLevel;
            }
        }

        [Fact]
        public void AFloorGainsNoMoreLevelsThanItsStepsPayForAndKeepsTheLevelItIsGiven()
        {
            for (int seed = 1; seed <= 30; seed++)
            {
                // Rebuilds the cave that the seed gives in order to compute the bound; the test
                // counts on GenerateMapLevelIncrease drawing its cave from new Random(seed) in the
                // same way.
                Cave cave = Cave.generateCreepingCave(new Random(seed));
                cave.calculateLength();
                // The bound is the smaller of a seventh of the cave's total size and three times
                // its closest distance, divided by Balance.StepsPerLevel(2).
                double steps = Math.Min(cave.totalSize / 7, cave.closestDistance * 3);
                Assert.InRange(MapGenerator.GenerateMapLevelIncrease(3, 2.5, true, seed), 0, steps / Balance.StepsPerLevel(2));
            }

            // With the flag false the floor keeps the 2.5 it is given, and its stored increase
            // matches a standalone call with the same arguments and seed.
            Map floor = MapGenerator.GenerateMap(3, 2.5, false, fixture.Content, 5);
            Assert.Equal(2.5, floor.MapLevel);
            Assert.Equal(MapGenerator.GenerateMapLevelIncrease(3, 2.5, false, 5), floor.MapLevelIncrease);
        }

        [Fact]
        public void ChestsAndStoresAreFilledWithGear()
        {
            // Gold 200, seed 4, levels 1 to 3; after filling, OriginalEntries must hold as many
            // entries as Entries.
            Chest chest = new Chest { Gold = 200, Seed = 4, MinLevel = 1, MaxLevel = 3 };
            ChestGenerator.GenerateChest(chest);
            Assert.NotEmpty(chest.Entries);
            Assert.Equal(chest.Entries.Count, chest.OriginalEntries.Count);

            Map town = fixture.Content.Load<Map>("Maps\\Town");
            StoreCategory category = town.StoreEntries[0].Content.StoreCategories[0];
            // One gear piece per LevelOffset entry, with no two equal; Distinct compares with
            // Equals, which for gear goes by asset name.
            StoreGenerator.GenerateCategoryGear(category, 2, 9);
            Assert.Equal(category.LevelOffset.Count, category.AvailableGear.Count);
            Assert.Equal(category.AvailableGear.Count, category.AvailableGear.Distinct().Count());
        }

        [Fact]
        public void ACloneOfTheTownLeavesTheLoadedMapUntouched()
        {
            Map town = fixture.Content.Load<Map>("Maps\\Town");
            Chest chest = town.ChestEntries[0].Content;
            int gold = chest.Gold;
            int chests = town.ChestEntries.Count;

            // The clone's first chest loses its gold and is then removed; the loaded town must
            // keep its chest count, the same chest object and its gold, so Clone must copy both
            // the entry list and each content.
            Map clone = (Map)town.Clone();
            clone.ChestEntries[0].Content.Gold = 0;
            clone.ChestEntries.RemoveAt(0);

            Assert.Equal(chests, town.ChestEntries.Count);
            Assert.Same(chest, town.ChestEntries[0].Content);
            Assert.Equal(gold, chest.Gold);
            // The town's portals are still found after the clone was changed.
            Assert.NotNull(town.FindPortal("P1"));
        }
    }
}
