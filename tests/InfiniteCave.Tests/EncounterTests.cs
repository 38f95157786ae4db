using System;
using System.Collections.Generic;
using System.Linq;
using InfiniteCave;
using InfiniteCave.GameData;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace InfiniteCave.Tests
{
    /// <summary>
    /// The town's encounters in a new game of the real game: the chest, the store, the inn, the
    /// player NPC, the quest NPC with the quest line, and the rewards screen.
    /// </summary>
    [Collection("Game")]
    public class EncounterTests : GameSessionTest
    {
        public EncounterTests(GameFixture fixture) : base(fixture)
        {
            // A new game, run until its first quest has started.
            AddNewGame();
        }

        #region Helpers

        /// <summary>
        /// Steps on the tile of the town's first entry of a kind and returns the screen it opened.
        /// </summary>
        private T Encounter<T>(Point mapPosition) where T : GameScreen
        {
            Assert.True(Session.EncounterTile(mapPosition));
            Frame();
            return Assert.IsType<T>(Top);
        }

        private static int CountInInventory(Gear gear)
        {
            return Session.Party.Inventory.Where(entry => gear.Equals(entry.Content)).Sum(entry => entry.Count);
        }

        #endregion

        [Fact]
        public void AChestsGoldAndGearReachThePartyAndAPartlyTakenChestKeepsTheRest()
        {
            MapEntry<Chest> chestEntry = TileEngine.Map.ChestEntries.Single();
            Point position = chestEntry.MapPosition;
            SettleInTown();
            int gold = Session.Party.PartyGold;

            // Opening generates the chest: gold in the first row, then its gear.
            ChestScreen chestScreen = Encounter<ChestScreen>(position);
            Chest chest = chestEntry.Content;
            Assert.True(chest.Generated);
            int chestGold = chest.Gold;
            Assert.True(chestGold > 0);
            Assert.NotEmpty(chest.Entries);
            ContentEntry<Gear> first = chest.Entries[0];
            Gear firstGear = first.Content;
            int firstCount = first.Count;
            int stacks = chest.Entries.Count;

            // Take the gold, then one piece of the first gear, and close the chest.
            Press(Keys.Enter);
            Assert.Equal(gold + chestGold, Session.Party.PartyGold);
            Assert.Equal(0, chest.Gold);
            Press(Keys.Enter);
            Assert.Equal(1, CountInInventory(firstGear));
            Press(Keys.Escape);
            Assert.IsType<GameplayScreen>(Top);

            // The chest stays with what is left, also when the town is entered again.
            int leftOfFirst = firstCount - 1;
            Session.ChangeMap("Maps\\Town", null);
            MapEntry<Chest> reloaded = TileEngine.Map.ChestEntries.Single();
            Assert.Equal(0, reloaded.Content.Gold);
            Assert.Equal(leftOfFirst, reloaded.Content.Entries.Where(entry => entry.Content.Equals(firstGear)).Sum(entry => entry.Count));
            Assert.Equal(leftOfFirst > 0 ? stacks : stacks - 1, reloaded.Content.Entries.Count);

            // Take All empties it: the party has every piece and the chest is gone from the map.
            List<ContentEntry<Gear>> rest = reloaded.Content.Entries.Select(entry => entry.Clone()).ToList();
            Encounter<ChestScreen>(position);
            Press(Keys.X);
            Assert.IsType<GameplayScreen>(Top);
            Assert.Equal(firstCount, CountInInventory(firstGear));
            foreach (ContentEntry<Gear> entry in rest.Where(entry => !entry.Content.Equals(firstGear)))
            {
                Assert.Equal(entry.Count, CountInInventory(entry.Content));
            }
            Assert.Empty(TileEngine.Map.ChestEntries);
            Session.ChangeMap("Maps\\Town", null);
            Assert.Empty(TileEngine.Map.ChestEntries);
        }

        [Fact]
        public void BuyingAndSellingMoveGoldAndGearAndBuyingIsRefusedWithoutTheGold()
        {
            MapEntry<Store> storeEntry = TileEngine.Map.StoreEntries.Single();
            SettleInTown();

            StoreScreen store = Encounter<StoreScreen>(storeEntry.MapPosition);
            StoreCategory weapons = storeEntry.Content.StoreCategories[0];
            Gear gear = weapons.AvailableGear[0];
            Assert.True(gear.GoldValue > 1);

            // Without the gold nothing changes and the store says so.
            Session.Party.PartyGold = gear.GoldValue - 1;
            Press(Keys.Enter);
            Assert.IsType<MessageBoxScreen>(Top);
            Assert.Equal(gear.GoldValue - 1, Session.Party.PartyGold);
            Assert.Equal(0, CountInInventory(gear));
            Press(Keys.Enter);
            for (int i = 0; i < 30 && Top != store; i++)
            {
                Frame();
            }
            Assert.Same(store, Top);

            // Buying takes the price and gives the gear.
            Session.Party.PartyGold = gear.GoldValue + 5;
            Press(Keys.Enter);
            Assert.Equal(5, Session.Party.PartyGold);
            Assert.Equal(1, CountInInventory(gear));

            // The page left of the first category is the sell page: selling gives half the value.
            Press(Keys.Q);
            Assert.True(store.IsSelling);
            int index = Session.Party.Inventory.ToList().FindIndex(entry => gear.Equals(entry.Content));
            for (int i = 0; i < index; i++)
            {
                Press(Keys.Down);
            }
            Press(Keys.Enter);
            Assert.Equal(5 + gear.GoldValue / 2, Session.Party.PartyGold);
            Assert.Equal(0, CountInInventory(gear));
        }

        [Fact]
        public void TheStockIsKeptUntilADeeperFloorIsReached()
        {
            MapEntry<Store> storeEntry = TileEngine.Map.StoreEntries.Single();
            SettleInTown();

            Encounter<StoreScreen>(storeEntry.MapPosition);
            List<Gear> stock = storeEntry.Content.StoreCategories[0].AvailableGear;
            Assert.All(storeEntry.Content.StoreCategories, category => Assert.Equal(1, category.LastGenerated));
            Press(Keys.Escape);

            // Visiting again keeps the same stock.
            Encounter<StoreScreen>(storeEntry.MapPosition);
            Assert.Same(stock, storeEntry.Content.StoreCategories[0].AvailableGear);
            Press(Keys.Escape);

            // A deeper floor brings new stock, generated for it.
            Session.singleton.deepestFloor = 2;
            Session.singleton.deepestLevel = 3;
            Encounter<StoreScreen>(storeEntry.MapPosition);
            Assert.NotSame(stock, storeEntry.Content.StoreCategories[0].AvailableGear);
            Assert.All(storeEntry.Content.StoreCategories, category => Assert.Equal(2, category.LastGenerated));
        }

        [Fact]
        public void TheInnChargesEachMemberAndHealsAndRefusesWithoutTheGold()
        {
            MapEntry<Inn> innEntry = TileEngine.Map.InnEntries.Single();
            SettleInTown();
            Party party = Session.Party;
            foreach (Player player in party.Players)
            {
                player.CurrentStatus["CHP"] = 1;
                player.CurrentStatus["CMP"] = 0;
            }

            // The charge per member follows the deepest level: 2 gold at level 1, 8 for four.
            InnScreen inn = Encounter<InnScreen>(innEntry.MapPosition);
            Assert.Equal(2 * party.Players.Count, inn.RestCost);

            party.PartyGold = inn.RestCost - 1;
            Press(Keys.Enter);
            Assert.Equal(inn.RestCost - 1, party.PartyGold);
            Assert.All(party.Players, player => Assert.Equal(1, player.CurrentStatus["CHP"]));

            party.PartyGold = inn.RestCost + 3;
            Press(Keys.Enter);
            Assert.Equal(3, party.PartyGold);
            Assert.All(party.Players, player =>
            {
                Assert.True(player.CurrentStatus["MHP"] > 1);
                Assert.Equal(player.CurrentStatus["MHP"], player.CurrentStatus["CHP"]);
                Assert.Equal(player.CurrentStatus["MMP"], player.CurrentStatus["CMP"]);
            });
        }

        [Fact]
        public void ThePlayerNpcJoinsThePartyAndLeavesTheMap()
        {
            MapEntry<Player> npc = TileEngine.Map.PlayerNpcEntries.Single();
            SettleInTown();
            Assert.Equal(4, Session.Party.Players.Count);

            Encounter<PlayerNpcScreen>(npc.MapPosition);
            Press(Keys.Enter);

            Assert.IsType<GameplayScreen>(Top);
            Assert.Equal(5, Session.Party.Players.Count);
            Player recruit = Session.Party.Players[4];
            Assert.Equal("Aldric", recruit.Name);
            Assert.NotSame(npc.Content, recruit);
            Assert.Equal(recruit.CurrentStatus["MHP"], recruit.CurrentStatus["CHP"]);
            Assert.Empty(TileEngine.Map.PlayerNpcEntries);
        }

        [Fact]
        public void AQuestMovesThroughItsStagesToItsRewards()
        {
            // The first quest has no requirement: the new game's first frames complete it, say so
            // and hand out its reward.
            Assert.Equal(0, Session.CurrentQuestIndex);
            Frame();
            DialogueScreen complete = Assert.IsType<DialogueScreen>(Top);
            Assert.Equal("Quest Complete", complete.TitleText);
            Assert.Equal(Quest.QuestStage.Rewardable, Session.Quest.Stage);
            int gold = Session.Party.PartyGold;
            Press(Keys.Enter);
            Frame();
            Assert.IsType<RewardsScreen>(Top);
            Press(Keys.Enter);
            Assert.Equal(gold + 100, Session.Party.PartyGold);

            // The second quest starts Active; the quest NPC tells what is left to do.
            Frame();
            Assert.Equal(1, Session.CurrentQuestIndex);
            Quest quest = Session.Quest;
            Assert.Equal(Quest.QuestStage.Active, quest.Stage);
            MapEntry<QuestNpc> elder = TileEngine.Map.QuestNpcEntries.Single();
            QuestNpcScreen talk = Encounter<QuestNpcScreen>(elder.MapPosition);
            Assert.Contains("Defeat 3 Goblin Brawler (0 done)", talk.DialogueText);
            Press(Keys.Enter);

            // Kills count toward it; when they are enough, it completes and rewards.
            Monster goblin = new Monster() { Name = "Goblin Brawler", AssetName = "GoblinBrawler" };
            for (int i = 0; i < 3; i++)
            {
                Session.Party.AddMonsterKill(goblin);
            }
            Frame();
            Assert.Equal(Quest.QuestStage.Rewardable, quest.Stage);
            Assert.IsType<DialogueScreen>(Top);
            gold = Session.Party.PartyGold;
            Press(Keys.Enter);
            Frame();
            Assert.IsType<RewardsScreen>(Top);
            Press(Keys.Enter);
            Assert.Equal(gold + 80, Session.Party.PartyGold);
            Assert.All(Session.Party.Players, player => Assert.Equal(60, player.Experience));

            // A quest with a destination waits there for the party to report to the quest NPC.
            Frame();
            quest = Session.Quest;
            Assert.Equal(2, Session.CurrentQuestIndex);
            quest.DestinationMapContentName = "Town";
            foreach (QuestRequirement<Monster> requirement in quest.MonsterRequirements)
            {
                for (int i = 0; i < requirement.Count; i++)
                {
                    Session.Party.AddMonsterKill(requirement.Content);
                }
            }
            Frame();
            Assert.Equal(Quest.QuestStage.DestinationMap, quest.Stage);
            Frame();
            Assert.Equal(Quest.QuestStage.DestinationMap, quest.Stage);
            talk = Encounter<QuestNpcScreen>(elder.MapPosition);
            Assert.Equal(quest.CompletionMessage, talk.DialogueText.Split('\n').Last());
            gold = Session.Party.PartyGold;
            Press(Keys.Enter);
            Assert.Equal(Quest.QuestStage.Rewardable, quest.Stage);
            Frame();
            Assert.IsType<RewardsScreen>(Top);
            Press(Keys.Enter);
            Assert.Equal(gold + 200, Session.Party.PartyGold);
            Assert.True(Session.IsQuestLineComplete);
        }

        [Fact]
        public void AGearRequirementCountsTheGearCarriedAndTakesIt()
        {
            SettleInTown();
            Quest quest = Session.Quest;
            Gear potion = GearGenerator.GenerateGear("GearSpaces\\ItemSpaces\\Potions", 1);
            quest.MonsterRequirements.Clear();
            quest.GearRequirements.Add(new QuestRequirement<Gear>() { ContentName = potion.AssetName, Count = 2 });

            // One potion is not enough; a second completes the quest, which takes both.
            Session.Party.AddToInventory(potion, 1);
            Frame();
            Assert.Equal(Quest.QuestStage.Active, quest.Stage);
            Session.Party.AddToInventory(potion, 2);
            Frame();
            Assert.Equal(Quest.QuestStage.Rewardable, quest.Stage);
            Assert.Equal(1, CountInInventory(potion));
        }

        [Fact]
        public void RewardsAreGivenOnceEvenWhenASaveGivesThemFirstAndALevelUpFollows()
        {
            SettleInTown();
            Party party = Session.Party;
            int gold = party.PartyGold;
            Player fallen = party.Players[3];
            fallen.IsDeadOrDying = true;
            Gear potion = GearGenerator.GenerateGear("GearSpaces\\ItemSpaces\\Potions", 1);
            int experience = party.Players[0].ExperienceForNextLevel;

            screenManager.AddScreen(new RewardsScreen(RewardsScreen.RewardScreenMode.Combat, experience, 40, new List<Gear>() { potion }));
            Frame();

            // The save hands the rewards out before the screen closes; closing gives nothing more.
            Session.SaveSession(null, true);
            Assert.Equal(gold + 40, party.PartyGold);
            Press(Keys.Enter);
            Assert.Equal(gold + 40, party.PartyGold);
            Assert.Equal(1, CountInInventory(potion));

            // The living gain the experience and a level, and choose it on the level-up screen.
            Assert.Equal(experience, party.Players[0].Experience);
            Assert.Equal(2, party.Players[0].CharacterLevel);
            Assert.Equal(0, fallen.Experience);
            Assert.Equal(1, fallen.CharacterLevel);
            Assert.IsType<LevelUpScreen>(Top);
        }
    }
}
