/*
 * Tests game data rules on objects built in code, with no content loaded. MakeSkillSpace and
 * MakeClass build a skill space and a class by hand. The level-up test feeds that class through
 * LevelGenerator and then rebuilds a player from its seed and leveling order. The skill-space
 * tests run SkillGenerator on an altered space, and the rest check CurrentStatus, Map.Clone,
 * AnimatingSprite, Weapon's skill merging and equality, and MatchedStringPhrase merging on their
 * own.
 */
using System.Collections.Generic;
using System.Linq;
using InfiniteCave.GameData;
using InfiniteCave.Tools;
using Xunit;

namespace InfiniteCave.Tests
{
    /// <summary>
    /// Rules of the game data model that no content is needed for: levels rebuilt from their seed,
    /// the live status, map copies, sprite playback, gear skills and merged name phrases.
    /// </summary>
    public class GameDataModelTests
    {
        /// <summary>
        /// A skill space with one category of four empty fragments, three drawn per skill.
        /// </summary>
        private static SkillSpace MakeSkillSpace(string name)
        {
            // All four variable fragments are this one object.
            SkillSpace.SkillFragment fragment = new SkillSpace.SkillFragment { Priority = 1 };
            // One category of four fragments, each with weight constant 1, weight scalar 0 and
            // level cap 9, with three pieces drawn per skill, stickyness 0 and no name spaces.
            return new SkillSpace
            {
                Name = name,
                Variable = new[] { new[] { new[] { fragment }, new[] { fragment }, new[] { fragment }, new[] { fragment } } },
                VariablePieces = new[] { 3 },
                WeightConstants = new[] { new double[] { 1, 1, 1, 1 } },
                Stickyness = new double[] { 0 },
                WeightScalars = new[] { new double[] { 0, 0, 0, 0 } },
                MaxLevels = new[] { new List<int> { 9, 9, 9, 9 } },
                SkillNameSpaces = new SkillSpace.SkillNameSpace[0],
                SkillNameWeights = new int[0]
            };
        }

        /// <summary>
        /// A class of three skill sets, each with two skill spaces and a random stat growth.
        /// </summary>
        private static CharacterClass MakeClass()
        {
            List<SkillSet> skillSets = new List<SkillSet>();
            for (int i = 0; i < 3; i++)
            {
                // Every set weights its two spaces 10 each and raises the first stat by 5 and the
                // other nine by 1, with a random increase of 5 for every stat.
                SkillSet skillSet = new SkillSet
                {
                    Name = "Set" + i,
                    SkillWeights = new[] { 10, 10 },
                    SkillWeightsPerSkill = new[] { 0, 0 },
                    MinSkillWeights = new[] { 1, 1 },
                    StatLevel = new StatLevel
                    {
                        Increases = new[] { 5, 1, 1, 1, 1, 1, 1, 1, 1, 1 },
                        RandomIncreases = new[] { 5, 5, 5, 5, 5, 5, 5, 5, 5, 5 }
                    }
                };
                // Each space's SkillSet points back to its set before the list is attached.
                List<SkillSpace> skillSpaces = new List<SkillSpace> { MakeSkillSpace("S" + i + "a"), MakeSkillSpace("S" + i + "b") };
                foreach (SkillSpace skillSpace in skillSpaces)
                {
                    skillSpace.SkillSet = skillSet;
                }
                skillSet.SkillSpaces = skillSpaces;
                skillSets.Add(skillSet);
            }
            // Ten base stats, one for each entry of the sets' Increases arrays.
            return new CharacterClass
            {
                Name = "Test",
                SkillSets = skillSets.ToArray(),
                BaseStatistics = new[] { 50, 10, 10, 100, 5, 5, 5, 5, 5, 5 }
            };
        }

        [Fact]
        public void StatsAndSkillsRebuiltFromTheLevelingOrderMatchTheLevelUps()
        {
            CharacterClass characterClass = MakeClass();
            // Seeded so the same choices are picked on every run.
            System.Random choices = new System.Random(5);
            // The rebuilt player below gets this same skill seed.
            Player leveled = new Player { CharacterClass = characterClass, SkillSeed = 12345, CharacterLevel = 1 };
            leveled.LoadSkills(true);
            // Expected stats start from a copy of the class's base values, so adding to them
            // leaves the class unchanged.
            int[] expected = (int[])characterClass.BaseStatistics.Clone();
            // Fourteen level-ups, for levels 1 to 14; each picks one of the three offered choices
            // and adds its stat increases to the expected totals.
            for (int level = 1; level < 15; level++)
            {
                LevelDescription description = LevelGenerator.GenerateLevelDescriptions(leveled)[choices.Next(3)];
                for (int i = 0; i < expected.Length; i++)
                {
                    expected[i] += description.StatIncreases[i];
                }
                LevelGenerator.AddLevel(description, leveled);
                // The test raises the level itself after AddLevel, ending at 15.
                leveled.CharacterLevel++;
            }

            Player rebuilt = new Player { CharacterClass = characterClass, SkillSeed = 12345, CharacterLevel = leveled.CharacterLevel };
            // A copy of the recorded levels, so the two players don't share one list.
            rebuilt.LevelingOrder.Levels = new List<int>(leveled.LevelingOrder.Levels);
            // Rebuilding from seed 12345 and that order must reproduce the stats, each skill's
            // name and level, and each skill's basis.
            rebuilt.LoadSkills(true);

            Assert.Equal(expected, leveled.GetBaseStatistics());
            Assert.Equal(expected, rebuilt.GetBaseStatistics());
            Assert.Equal(leveled.Skills.Select(skill => skill.Name + skill.Level), rebuilt.Skills.Select(skill => skill.Name + skill.Level));
            Assert.Equal(leveled.Skills.Select(skill => skill.Basis), rebuilt.Skills.Select(skill => skill.Basis));
        }

        [Fact]
        public void ANegativeStickynessRaisesTheOtherFragmentsButNoneOverItsMaxLevel()
        {
            SkillSpace space = MakeSkillSpace("Spread");
            // With stickyness -1, weight scalars of 1 and every fragment capped at level 1, the
            // three pieces drawn over four fragments must land on three different fragments: the
            // levels sum to 3 and each is 0 or 1, for all 20 seeds.
            space.Stickyness = new double[] { -1 };
            space.WeightScalars = new[] { new double[] { 1, 1, 1, 1 } };
            space.MaxLevels = new[] { new List<int> { 1, 1, 1, 1 } };
            for (int seed = 0; seed < 20; seed++)
            {
                List<int> levels = SkillGenerator.GenerateBasis(space, seed).Levels[0];
                Assert.Equal(3, levels.Sum());
                Assert.All(levels, level => Assert.InRange(level, 0, 1));
            }
        }

        [Fact]
        public void AScriptRemovingAListEntryKeepsEditingTheEntryItHadSelected()
        {
            SkillSpace space = MakeSkillSpace("Edit");
            // The fragment's script adds TargetTypes entries, sets them and removes entry 0 twice;
            // one entry is left at the end, and it must read "e", the value set last.
            space.HasActive = true;
            space.Constants.Add(new SkillSpace.SkillFragment
            {
                SkillCreationScript = new List<string>
                {
                    "ActiveSkills Target 0",
                    "TargetTypes Target", "TargetTypes Set a", "TargetTypes Target", "TargetTypes Set b",
                    "TargetTypes Remove 0", "TargetTypes Set c",
                    "TargetTypes Target", "TargetTypes Set d", "TargetTypes Target 0", "TargetTypes Remove 0", "TargetTypes Set e"
                }
            });
            Skill skill = SkillGenerator.GenerateSkill(null, space, "Edit", 1);
            Assert.Equal(new[] { "e" }, skill.ActiveSkills[0].TargetTypes);
        }

        [Fact]
        public void MergedPhrasesUseEachWordOnceAndAFullyMatchedGapAddsNothing()
        {
            // The extra words "hot red" between "red" and "cap" become an optional group with an
            // empty alternative, and the leading "red" is matched once.
            MatchedStringPhrase phrase = new MatchedStringPhrase("red cap", false);
            phrase.AddMatchableString("red hot red cap");
            Assert.Equal("red {hot red|} cap", phrase.ToString());

            phrase = new MatchedStringPhrase("s d e", false);
            phrase.AddMatchableString("s b f d e");
            phrase.AddMatchableString("s f f c e");
            string merged = phrase.ToString();
            // Every word of "s f f e" already matches the merged gaps, so adding it leaves the
            // string unchanged.
            phrase.AddMatchableString("s f f e");
            Assert.Equal(merged, phrase.ToString());
        }

        /// <summary>
        /// Calculated stats with the given maxima (MHP, MMP, MEN).
        /// </summary>
        private static int[] Stats(int mhp, int mmp, int men)
        {
            // Every other stat stays 0.
            int[] stats = new int[StatNames.Length];
            stats[StatNames.GetStatIndex("MHP")] = mhp;
            stats[StatNames.GetStatIndex("MMP")] = mmp;
            stats[StatNames.GetStatIndex("MEN")] = men;
            return stats;
        }

        [Fact]
        public void CurrentStatusStartsFullFollowsItsMaximaUntilWrittenAndIsClamped()
        {
            CurrentStatus status = new CurrentStatus(Stats(50, 20, 10));
            // Current starts as {50, 20, 0, 0}, full at the given MHP and MMP; Contains knows
            // current names such as CHP but not maxima such as MHP.
            Assert.Equal(new[] { 50, 20, 0, 0 }, status.Current);
            Assert.True(status.Contains("CHP"));
            Assert.False(status.Contains("MHP"));

            // Equipment raising the maxima before anything happened keeps a new character full.
            status.UpdateStats(Stats(80, 20, 10));
            Assert.Equal(80, status["CHP"]);

            // Once CHP is written (80 − 30 = 50) it no longer follows its maximum: raising MHP to
            // 100 leaves it at 50, while lowering MMP from 20 to 10 clamps CMP from 20 to 10.
            status["CHP"] -= 30;
            status.UpdateStats(Stats(100, 10, 10));
            Assert.Equal(50, status["CHP"]);
            Assert.Equal(100, status["MHP"]);
            Assert.Equal(10, status["CMP"]);

            // AddDouble keeps the fraction: the first −0.6 moves the whole value by 0 and returns
            // 0, the second makes −1.2 in all and returns −1, and FullStat gives 50 − 1.2 = 48.8.
            Assert.Equal(0, status.AddDouble("CHP", -0.6));
            Assert.Equal(-1, status.AddDouble("CHP", -0.6));
            Assert.Equal(48.8, status.FullStat("CHP"), 6);

            // Built without stats, Current is null, yet the indexer still holds a value for STR.
            CurrentStatus deltas = new CurrentStatus();
            deltas["STR"] += 3;
            Assert.Null(deltas.Current);
            Assert.Equal(3, deltas["STR"]);
        }

        [Fact]
        public void MapCloneLeavesTheOriginalsEntriesAndContentsUnchanged()
        {
            Map map = new Map();
            map.ChestEntries.Add(new MapEntry<Chest> { Content = new Chest { Gold = 50 } });
            map.InnEntries.Add(new MapEntry<Inn> { Content = new Inn() });
            map.Portals.Add(new Portal { Name = "Exit" });

            // Changes to the copy's chest, inn and entry list must not reach the original, so
            // Clone must copy the lists and their contents; FindPortal gives null for a name it
            // doesn't hold.
            Map copy = (Map)map.Clone();
            copy.ChestEntries[0].Content.Gold = 0;
            copy.InnEntries[0].Content.ChargePerPlayer = 8;
            copy.ChestEntries.RemoveAt(0);

            Assert.Single(map.ChestEntries);
            Assert.Equal(50, map.ChestEntries[0].Content.Gold);
            Assert.Equal(0, map.InnEntries[0].Content.ChargePerPlayer);
            Assert.Equal("Exit", copy.FindPortal("Exit").Name);
            Assert.Null(copy.FindPortal("Nowhere"));
        }

        [Fact]
        public void SpritePlaysFramesForTheirIntervalAndClonesItsAnimations()
        {
            // Two animations at interval 100: Idle loops over frames 1 to 4, and Die plays frames
            // 5 to 7 without looping.
            AnimatingSprite sprite = new AnimatingSprite { FrameDimensions = new Microsoft.Xna.Framework.Point(10, 10), FramesPerRow = 4 };
            sprite.AddAnimation(new Animation("Idle", 1, 4, 100, true));
            sprite.AddAnimation(new Animation("Die", 5, 7, 100, false));

            // With Die's three frames, 0.25 of elapsed time leaves playback running and a further
            // 0.1 finishes it; isLoop follows the animation being played.
            sprite.PlayAnimation("Die");
            sprite.UpdateAnimation(0.25f);
            Assert.False(sprite.IsPlaybackComplete);
            sprite.UpdateAnimation(0.1f);
            Assert.True(sprite.IsPlaybackComplete);
            Assert.False(sprite.isLoop);

            // Index 0 is Idle; a looping animation never reports complete, even after 10.
            sprite.PlayAnimation(0);
            sprite.UpdateAnimation(10f);
            Assert.False(sprite.IsPlaybackComplete);
            Assert.True(sprite.isLoop);

            // The clone has its own Animation objects, so setting IsLoop on the copy's Die leaves
            // the original's false.
            AnimatingSprite copy = (AnimatingSprite)sprite.Clone();
            copy.Animations[1].IsLoop = true;
            Assert.False(sprite.Animations[1].IsLoop);
        }

        [Fact]
        public void GearEqualsByAssetNameAndItsBaseSkillTakesInTheBenefitSkills()
        {
            // The benefit skill has active Spark at index 0 and one passive effect with stat Might
            // and a response naming ActiveNumber 0.
            Skill benefit = new Skill { MainActive = 0, MainPassive = 0 };
            benefit.ActiveSkills.Add(new ActiveSkill { Name = "Spark" });
            SkillEffect benefitEffect = new SkillEffect();
            benefitEffect.StatEffects.Add(new StatEffect { Name = "Might" });
            benefitEffect.ResponseEffects.Add(new ResponseEffect { Response = "BaseSkill:'this' ActiveNumber:'0'" });
            benefit.SkillEffects.Add(benefitEffect);

            Skill baseSkill = new Skill { MainActive = 0, MainPassive = 0 };
            baseSkill.ActiveSkills.Add(new ActiveSkill { Name = "Swing" });
            baseSkill.SkillEffects.Add(new SkillEffect());

            Weapon weapon = new Weapon { AssetName = "GearSpaces\\EquipmentSpaces\\Swords\\1\\2\\0" };
            weapon.AddSkill(benefit);
            // Passing true makes baseSkill the weapon's ItemSkill. The benefit's active is
            // appended after Swing at index 1, and its stat effect joins the main passive. Its
            // response is renumbered from ActiveNumber '0' to '1' so it still names Spark.
            weapon.AddSkill(baseSkill, true);

            Assert.Same(baseSkill, weapon.ItemSkill);
            Assert.Equal("Swing", weapon.ItemSkill.GetMainActive().Name);
            Assert.Equal("Might", weapon.ItemSkill.GetMainPassive().StatEffects.Single().Name);
            Assert.Equal("BaseSkill:'this' ActiveNumber:'1'", weapon.ItemSkill.GetMainPassive().ResponseEffects.Single().Response);
            Assert.Equal("Spark", weapon.ItemSkill.ActiveSkills[1].Name);

            // Weapons are equal by AssetName alone; a name that differs in one part is not equal.
            Assert.Equal(weapon, new Weapon { AssetName = weapon.AssetName });
            Assert.NotEqual(weapon, new Weapon { AssetName = "GearSpaces\\EquipmentSpaces\\Swords\\1\\3\\0" });
        }
    }
}
