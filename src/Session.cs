using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using System.IO.IsolatedStorage;
using InfiniteCave.GameData;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

#if WINDOWS_UAP || __ANDROID__ || __IOS__
using System.Security.Cryptography;
#endif

namespace InfiniteCave
{
    /// <summary>
    /// Respresents a game session in an random quest line cave exploration RPG
    /// </summary>
    class Session
    {
        // save game container name
        public static string SaveGameContainerName = "InfiniteCaveGame";

        // save slot and dungeon generation data
        public int saveSlot;
        public int dungeonSeed;
        public int equipmentSeed;
        public int deepestFloor;
        public double deepestLevel;
        public int deepestPortalFloor;
        public double deepestPortalLevel;

        // play time and identity data
        public int elapsedSeconds;
        public DateTime startTime;
        public Guid originalGuid;
        public bool loadedSuccessfully;

        // the current session
        public static Session singleton;

        // party and combat backup data
        private Party party;
        private int[][] backupStatus;
        private List<ContentEntry<Gear>> _backupInventory;

        // quest data
        private QuestLine questLine;
        private Quest quest;
        private int currentQuestIndex;

        // screens and hud
        private ScreenManager screenManager;
        private GameplayScreen gameplayScreen;
        private Hud hud;

        // removed and modified world entries
        private List<MapLocation> removedMapChests = new List<MapLocation>();
        private List<MapLocation> removedQuestChests = new List<MapLocation>();
        private List<WorldEntry<FixedCombat>> removedMapFixedCombats = new List<WorldEntry<FixedCombat>>();
        private List<WorldEntry<FixedCombat>> removedQuestFixedCombats = new List<WorldEntry<FixedCombat>>();
        private List<WorldEntry<Player>> removedMapPlayerNpcs = new List<WorldEntry<Player>>();
        private List<ModifiedChest> modifiedMapChests = new List<ModifiedChest>();
        private List<ModifiedChest> modifiedQuestChests = new List<ModifiedChest>();

        /// <summary>
        /// Gets the player's adventuring party
        /// </summary>
        public static Party Party
        {
            get
            {
                if (singleton == null)
                    return (null);

                return (singleton.party);
            }
        }

        /// <summary>
        /// Recalculates the party stats; used by equipment screens
        /// </summary>
        public static void RecalculateStats()
        {
            singleton.party.partyCalculator.ClearSkillEffects();
            singleton.party.partyCalculator.RecalculateStats(false);
        }

        /// <summary>
        /// Changes the tile engine's map to the specified map, and places any party members in the specified position
        /// </summary>
        /// <param name="contentName">The content name of the map to move to</param>
        /// <param name="originalPortal">The portal the party moved though</param>
        public static void ChangeMap(string contentName, Portal originalPortal)
        {
            // set original name
            string currentName = contentName;

            // create map variable
            Map map = null;

            // check if generated map
            if (currentName.StartsWith("LVL"))
            {
                // get floor count
                int generatedMapNum = int.Parse(currentName.Substring(3));
                if (generatedMapNum == 0)
                {
                    if (singleton.deepestPortalFloor == -1)
                        return;
                    generatedMapNum = singleton.deepestPortalFloor;
                }

                // create map generator
                Random mapRandom = new Random(singleton.dungeonSeed);

                // check if portal
                if (originalPortal == null)
                {
                    // check if different from portal floor
                    if (singleton.deepestFloor != generatedMapNum || singleton.deepestPortalFloor != generatedMapNum)
                    {
                        // check if is first floor
                        if (generatedMapNum == 1)
                        {
                            // generate first map
                            map = MapGenerator.GenerateMap(1, 1.0, true, singleton.screenManager.Game.Content, mapRandom.Next());
                        }
                        else
                        {
                            // generate up floors to previous floor
                            double mapLevel = 1;
                            for (int i = 1; i < generatedMapNum; i++)
                                mapLevel += MapGenerator.GenerateMapLevelIncrease(i, mapLevel, true, mapRandom.Next());

                            // generate next map
                            map = MapGenerator.GenerateMap(generatedMapNum, mapLevel, true, singleton.screenManager.Game.Content, mapRandom.Next());
                        }
                    }
                    else
                    {
                        // generate up floors to next floor
                        for (int i = 1; i < generatedMapNum; i++)
                            mapRandom.Next();

                        // check if last floor from main dungeon
                        if (singleton.deepestFloor != generatedMapNum)
                        {
                            // generate next map
                            map = MapGenerator.GenerateMap(generatedMapNum, singleton.deepestLevel, true, singleton.screenManager.Game.Content, mapRandom.Next());
                        }
                        else
                        {
                            // generate next map
                            map = MapGenerator.GenerateMap(generatedMapNum, singleton.deepestPortalLevel, true, singleton.screenManager.Game.Content, mapRandom.Next());
                        }
                    }

                    // set generated map
                    MapGeneratorManager.SetMap(generatedMapNum, map);
                }
                else
                {
                    // free all generated map
                    MapGeneratorManager.FreeMaps(generatedMapNum);

                    // get next random map
                    System.Threading.Thread getMapThread;

                    // get current map
                    string currentMapName = TileEngine.Map.AssetName;

                    // check if main generated cave
                    if (currentMapName.StartsWith("LVL") && int.Parse(currentMapName.Substring(3)) < generatedMapNum)
                    {
                        // generate up floors to next floor
                        for (int i = 1; i < generatedMapNum; i++)
                            mapRandom.Next();

                        // generate next map
                        getMapThread = MapGeneratorManager.GenerateMap(generatedMapNum, TileEngine.Map.MapLevel + TileEngine.Map.MapLevelIncrease, mapRandom.Next());
                    }
                    // check if last floor from portal dungeon
                    else if (singleton.deepestPortalFloor == generatedMapNum)
                    {
                        // generate up floors to next floor
                        for (int i = 1; i < generatedMapNum; i++)
                            mapRandom.Next();

                        // generate next map
                        getMapThread = MapGeneratorManager.GenerateMap(generatedMapNum, singleton.deepestPortalLevel, mapRandom.Next());
                    }
                    else
                    {
                        // check if is first floor
                        if (generatedMapNum == 1)
                        {
                            // generate first map
                            getMapThread = MapGeneratorManager.GenerateMap(1, 1.0, mapRandom.Next());
                        }
                        else
                        {
                            // generate up floors to previous floor
                            double mapLevel = 1;
                            mapLevel += MapGenerator.GenerateMapLevelIncrease(1, mapLevel, true, mapRandom.Next());
                            for (int i = 2; i <= generatedMapNum - 1; i++)
                                mapLevel += MapGenerator.GenerateMapLevelIncrease(i, mapLevel, true, mapRandom.Next());

                            // generate next map
                            getMapThread = MapGeneratorManager.GenerateMap(generatedMapNum, mapLevel, mapRandom.Next());
                        }
                    }

                    // check if generating a thread
                    if (getMapThread != null)
                    {
                        // generate loading screen
                        LoadingBoxScreen loadingScreen = new LoadingBoxScreen("Loading", "Loading Floor " + generatedMapNum + "...", getMapThread);
                        ScreenManager.AddScreen(loadingScreen);

                        // add event handler for loading screen finished
                        loadingScreen.Finished += (object sender, EventArgs e) =>
                        {
                            // set map
                            map = MapGeneratorManager.GetMap(generatedMapNum);

                            // check if different from portal floor
                            if (generatedMapNum > singleton.deepestFloor)
                            {
                                // set deepest floor and level
                                singleton.deepestFloor = generatedMapNum;
                                singleton.deepestLevel = map.MapLevel;

                                // check ad progress box
                                InfiniteCaveGame.CheckAd(singleton.deepestFloor);

                                // leaderboard post
                                SubmitLeaderboardPost(LeaderboardService.GameState.NEW_FLOOR);
                            }

                            // modify map
                            singleton.ModifyMap(map);

                            // play new track
                            AudioManager.PlayMusic(map.MusicCueName);

                            // set map
                            TileEngine.SetMap(map, originalPortal == null ? null : map.FindPortal(originalPortal.DestinationMapPortalName));
                        };
                    }
                    else
                    {
                        // get generated map
                        map = MapGeneratorManager.GetMap(generatedMapNum);
                    }
                }
            }
            // load normal map
            else
            {
                // check deepest portal floor
                if (originalPortal != null && originalPortal.Name == "TownPortal" && originalPortal.DestinationMapPortalName == "P2" && singleton.deepestPortalFloor < originalPortal.MapDepth)
                {
                    singleton.deepestPortalFloor = originalPortal.MapDepth;
                    singleton.deepestPortalLevel = originalPortal.MapLevel;
                }

                // add maps to front of name if missing
                if (!currentName.StartsWith("Maps"))
                    currentName = Path.Combine("Maps", currentName);

                // force update tilemap if same asset name
                if (TileEngine.Map != null && TileEngine.Map.AssetName == currentName)
                {
                    // set map
                    TileEngine.SetMap(TileEngine.Map, originalPortal == null ? null : TileEngine.Map.FindPortal(originalPortal.DestinationMapPortalName));
                }

                // load content
                ContentManager content = singleton.screenManager.Game.Content;

                map = content.Load<Map>(currentName).Clone() as Map;
            }

            // check if map is not null
            if (map != null)
            {
                // modify map for removed chests
                singleton.ModifyMap(map);

                // play new track
                AudioManager.PlayMusic(map.MusicCueName);

                // change map
                TileEngine.SetMap(map, originalPortal == null ? null : map.FindPortal(originalPortal.DestinationMapPortalName));
            }
        }

        #region Encountering Tiles and Entries
        /// <summary>
        /// Encounters a tile at the specified map position
        /// </summary>
        /// <param name="mapPosition"></param>
        public static bool EncounterTile(Point mapPosition)
        {
            // check if on a fixed combat quest tile
            if (singleton.quest != null)
            {
                if (singleton.quest.Stage == Quest.QuestStage.Active || singleton.quest.Stage == Quest.QuestStage.DestinationMap)
                {
                    foreach (WorldEntry<FixedCombat> entry in singleton.quest.FixedCombatEntries)
                    {
                        // check if map matches
                        if (TileEngine.Map.AssetName.EndsWith(entry.MapContentName))
                        {
                            // if position on a tile
                            if (entry.MapPosition == mapPosition)
                            {
#if XBOX || WINDOWS_PHONE || WINDOWS || WINDOWS_UAP
                                // start fixed combat
                                singleton.screenManager.AddScreen(new FixedCombatScreen((MapEntry<FixedCombat>)entry));
                                return (true);
#endif
                            }
                        }
                    }
                }
            }

            // check if new fixed combat tile
            foreach (MapEntry<FixedCombat> entry in TileEngine.Map.FixedCombatEntries)
            {
                // check if on this tile and check if not already picked
                if (entry.MapPosition == mapPosition)
                {
#if XBOX || WINDOWS_PHONE || WINDOWS || WINDOWS_UAP
                    // start fixed combat
                    singleton.screenManager.AddScreen(new FixedCombatScreen(entry));
                    return (true);
#endif
                }
            }

            // check if quest chest is there
            if (singleton.quest != null)
            {
                // find quest chest
                MapEntry<Chest> questChest = null;

                // for each chest entry
                foreach (WorldEntry<Chest> entry in singleton.quest.ChestEntries)
                {
                    // check if map matches and chest is there
                    if (TileEngine.Map.AssetName.EndsWith(entry.MapContentName) && entry.MapPosition == mapPosition)
                        questChest = entry;
                }

                // encounter quest chest
                if (questChest != null)
                {
                    EncounterChest(questChest);
                    return (true);
                }
            }

            // for each chest entry
            MapEntry<Chest> chestEntry = null;
            foreach (MapEntry<Chest> entry in TileEngine.Map.ChestEntries)
            {
                // check if on this tile and check if not already picked
                if (entry.MapPosition == mapPosition)
                    chestEntry = entry;
            }

            // check if on chest tile
            if (chestEntry != null)
            {
                // change special tile
                EncounterChest(chestEntry);

                // update tile time
                TileEngine.UpdateLastInteraction();
                return (true);
            }

            // for each player NPC
            MapEntry<Player> playerNpcEntry = null;
            foreach (MapEntry<Player> entry in TileEngine.Map.PlayerNpcEntries)
            {
                // check if on this tile and check if not already picked
                if (entry.MapPosition == mapPosition)
                    playerNpcEntry = entry;
            }

            // check if on player tile
            if (playerNpcEntry != null)
            {
                // change special tile
                EncounterPlayerNpc(playerNpcEntry);
                return (true);
            }

            // for each quest NPC
            MapEntry<QuestNpc> questNpcEntry = null;
            foreach (MapEntry<QuestNpc> entry in TileEngine.Map.QuestNpcEntries)
            {
                // check if on this tile and check if not already picked
                if (entry.MapPosition == mapPosition)
                    questNpcEntry = entry;
            }

            // check if on player tile
            if (questNpcEntry != null)
            {
                // change special tile
                EncounterQuestNpc(questNpcEntry);
                return (true);
            }

            // for each portal entry
            MapEntry<Portal> portalEntry = null;
            foreach (MapEntry<Portal> entry in TileEngine.Map.PortalEntries)
            {
                // check if on this tile and check if not already picked
                if (entry.MapPosition == mapPosition)
                    portalEntry = entry;
            }

            // check if on portal tile
            if (portalEntry != null)
            {
                // change special tile
                EncounterPortal(portalEntry);
                return (true);
            }

            // for each inn entry
            MapEntry<Inn> innEntry = null;
            foreach (MapEntry<Inn> entry in TileEngine.Map.InnEntries)
            {
                // check if on this tile and check if not already picked
                if (entry.MapPosition == mapPosition)
                    innEntry = entry;
            }

            // check if on inn tile
            if (innEntry != null)
            {
                // change special tile
                EncounterInn(innEntry);

                // update tile time
                TileEngine.UpdateLastInteraction();
                return (true);
            }

            // for each store entry
            MapEntry<Store> storeEntry = null;
            foreach (MapEntry<Store> entry in TileEngine.Map.StoreEntries)
            {
                // check if on this tile and check if not already picked
                if (entry.MapPosition == mapPosition)
                    storeEntry = entry;
            }

            // check if on store tile
            if (storeEntry != null)
            {
                // change special tile
                EncounterStore(storeEntry);

                // update tile time
                TileEngine.UpdateLastInteraction();
                return (true);
            }

            // for each tavern entry
            MapEntry<Tavern> tavernEntry = null;
            foreach (MapEntry<Tavern> entry in TileEngine.Map.TavernEntries)
            {
                // check if on this tile and check if not already picked
                if (entry.MapPosition == mapPosition)
                    tavernEntry = entry;
            }

            // check if on tavern tile
            if (tavernEntry != null)
            {
                // change special tile
                EncounterTavern(tavernEntry);

                // update tile time
                TileEngine.UpdateLastInteraction();
                return (true);
            }

            // return not encountered tile
            return (false);
        }

        /// <summary>
        /// Encounters a chest using the chest screen
        /// </summary>
        /// <param name="chestEntry">The chest entry to use</param>
        public static void EncounterChest(MapEntry<Chest> chestEntry)
        {
            // check master entry
            if (chestEntry == null || chestEntry.Content == null)
                throw new ArgumentNullException("chestEntry");

            // add chest screen
            singleton.screenManager.AddScreen(new ChestScreen(chestEntry));
        }

        /// <summary>
        /// Encounters a player using the player entry
        /// </summary>
        /// <param name="playerEntry">The player entry to use</param>
        public static void EncounterPlayerNpc(MapEntry<Player> playerEntry)
        {
            // check master entry
            if (playerEntry == null || playerEntry.Content == null)
                throw new ArgumentNullException("playerEntry");

            // add player npc screen
            singleton.screenManager.AddScreen(new PlayerNpcScreen(playerEntry));
        }

        /// <summary>
        /// Encounters a quest NPC using the quest NPC entry
        /// </summary>
        /// <param name="questNpcEntry">The quest NPC entry to use</param>
        public static void EncounterQuestNpc(MapEntry<QuestNpc> questNpcEntry)
        {
            // check master entry
            if (questNpcEntry == null || questNpcEntry.Content == null)
                throw new ArgumentNullException("questNpcEntry");

            // add quest npc screen
            singleton.screenManager.AddScreen(new QuestNpcScreen(questNpcEntry));
        }

        /// <summary>
        /// Encounters an inn using the inn screen
        /// </summary>
        /// <param name="innEntry">The inn entry to use</param>
        public static void EncounterInn(MapEntry<Inn> innEntry)
        {
            // check master entry
            if (innEntry == null || innEntry.Content == null)
                throw new ArgumentNullException("innEntry");

            // update inn charge based on max or deepest floor level
            Inn currentInn = innEntry.Content;
            currentInn.ChargePerPlayer = (int)(2 * singleton.deepestLevel);

            // add inn screen
            singleton.screenManager.AddScreen(new InnScreen(currentInn));
        }

        /// <summary>
        /// Encounters a store using the store screen
        /// </summary>
        /// <param name="storeEntry">The store entry to use</param>
        public static void EncounterStore(MapEntry<Store> storeEntry)
        {
            // check master entry
            if (storeEntry == null || storeEntry.Content == null)
                throw new ArgumentNullException("storeEntry");

            // check if min level has been modified since entering this store
            Store currentStore = storeEntry.Content;
            if (currentStore.StoreCategories[0].LastGenerated != singleton.deepestFloor)
            {
                // seed random
                Random storeSeed = new Random(singleton.dungeonSeed);

                // seed to the level
                for (int i = 1; i < singleton.deepestFloor; i++)
                    storeSeed.Next();

                // loop through each category
                for (int i = 0; i < currentStore.StoreCategories.Count; i++)
                {
                    StoreGenerator.GenerateCategoryGear(currentStore.StoreCategories[i], (int)singleton.deepestLevel, storeSeed.Next());
                }
            }

            // add store screen
            singleton.screenManager.AddScreen(new StoreScreen(currentStore));
        }

        /// <summary>
        /// Encounters a tavern using the tavern screen
        /// </summary>
        /// <param name="tavernEntry">The tavern entry to use</param>
        public static void EncounterTavern(MapEntry<Tavern> tavernEntry)
        {
            // check master entry
            if (tavernEntry == null || tavernEntry.Content == null)
                throw new ArgumentNullException("tavernEntry");

            // get tavern
            Tavern currentTavern = tavernEntry.Content;

            // add tavern screen
            singleton.screenManager.AddScreen(new TavernScreen(currentTavern));
        }

        /// <summary>
        /// Encounters a portal using the portal screen
        /// </summary>
        /// <param name="portalEntry">The portal entry to use</param>
        public static void EncounterPortal(MapEntry<Portal> portalEntry)
        {
            // check master entry
            if (portalEntry == null || portalEntry.Content == null)
                throw new ArgumentNullException("portalEntry");

            // check for naked portal
            if (portalEntry.Content.Name == "P2")
            {
                // check for deepest portal floor
                if (singleton.deepestPortalFloor != -1)
                {
                    // create available floors
                    List<FloorInfo> availableFloors = new List<FloorInfo>();

                    // deepest floor found
                    double level = 1;

                    // seed random generator
                    Random mapRandom = new Random(singleton.dungeonSeed);

                    // for each deepest floor
                    for (int i = 0; i < singleton.deepestPortalFloor; i++)
                    {
                        // generate floor data info
                        FloorDataInfo floorData = MapGenerator.GenerateFloorDataInfo(i, level, true, mapRandom.Next());

                        // get max chest count
                        int numChests = floorData.Chests;

                        // remove taken chests
                        numChests -= singleton.removedMapChests.Count(location => location.MapName == @"LVL" + (i + 1));

                        // add floor data
                        availableFloors.Insert(0, new FloorInfo() { Floor = i + 1, Level = level, Chests = numChests, MaxChests = floorData.Chests });

                        // increase level
                        level += floorData.LevelIncrease;
                    }

                    // add portal screen
                    singleton.screenManager.AddScreen(new PortalScreen(availableFloors.AsReadOnly()));
                }
            }
            else
            {
                // change map
                ChangeMap(portalEntry.Content.DestinationMapContentName, portalEntry.Content);
            }
        }
        #endregion

        /// <summary>
        /// Used to check if a random fight needs to happen
        /// </summary>
        /// <param name="randomCombat">The random combat data to base the encounter on</param>
        /// <param name="tileSize">The size of one tile</param>
        /// <param name="distance">The last distance walked</param>
        /// <param name="totalDistance">The total distance walked</param>
        public static bool CheckForRandomCombat(RandomCombat randomCombat, int tileSize, double distance, double totalDistance)
        {
            if (randomCombat == null)
                return false;

            // check not in combat
            if (CombatEngine.IsActive)
                return (false);
            
            // check total distance
            if (totalDistance > tileSize * randomCombat.MinTiles)
            {
                // calculate encounter rate
                double encounterRate = (Math.Min(randomCombat.MaxEncounterRateNum, totalDistance/tileSize) * randomCombat.EncounterRateRate);

                // check random encounter chance
                if (random.NextDouble() < encounterRate * distance/tileSize)
                {
                    // backup status
                    singleton.backupStatus = new int[Party.Players.Count][];
                    for (int i = 0; i < singleton.backupStatus.Length; i++)
                    {
                        singleton.backupStatus[i] = new int[Party.Players[i].CurrentStatus.Current.Length];
                        for (int j = 0; j < singleton.backupStatus[i].Length; j++)
                            singleton.backupStatus[i][j] = Party.Players[i].CurrentStatus.Current[j];
                    }

                    // backup inventory
                    singleton._backupInventory = new List<ContentEntry<Gear>>();
                    foreach (ContentEntry<Gear> item in Party.Inventory)
                    {
                        singleton._backupInventory.Add(new ContentEntry<Gear>()
                        {
                            Content = item.Content,
                            ContentName = item.ContentName,
                            Count = item.Count
                        });
                    }

                    // start combat engine
                    CombatEngine.StartNewCombat(randomCombat, random.Next(), random.Next());

                    // return success
                    return (true);
                }
            }

            // return failure
            return (false);
        }
        /// <summary>
        /// Gets the current quest line the player has entered
        /// </summary>
        public static QuestLine QuestLine
        {
            get
            {
                if (singleton == null)
                    return (null);

                return singleton.questLine;
            }
        }

        /// <summary>
        /// Determines if the player has completed the quest line
        /// </summary>
        public static bool IsQuestLineComplete
        {
            get
            {
                // return is complete if quest count exceeded current index
                if (singleton == null || singleton.questLine == null || singleton.questLine.QuestContentNames == null)
                    return (false);
                return (singleton.currentQuestIndex >= singleton.questLine.QuestContentNames.Count);
            }
        }

        /// <summary>
        /// Gets the current quest within quest line
        /// </summary>
        public static Quest Quest
        {
            get
            {
                if (singleton == null)
                    return (null);

                return (singleton.quest);
            }
        }

        /// <summary>
        /// Gets the index of the current quest within quest line
        /// </summary>
        public static int CurrentQuestIndex
        {
            get
            {
                if (singleton == null)
                    return (-1);

                return (singleton.currentQuestIndex);
            }
        }

        /// <summary>
        /// Updates the current state of the quest within the quest line using the party
        /// </summary>
        public void UpdateQuest()
        {
            // check party and quest
            if (party == null || questLine == null)
                return;

            // check for beginning of a new quest
            if (quest == null && questLine.Quests.Count > 0 && !IsQuestLineComplete)
            {
                quest = questLine.Quests[currentQuestIndex];
                quest.Stage = Quest.QuestStage.Beginning;

                // reset quest progress
                party.MonsterKills.Clear();

                // reset removed quest chests
                modifiedQuestChests.Clear();
                removedQuestChests.Clear();
                removedQuestFixedCombats.Clear();
            }

            // check if quest is current exists
            if (quest != null && !IsQuestLineComplete)
            {
                // check quest stage
                switch (quest.Stage)
                {
                    case Quest.QuestStage.Beginning:
                        quest.Stage = Quest.QuestStage.Active;
                        break;

                    case Quest.QuestStage.Active:
                        // check requirement counts
                        foreach (QuestRequirement<Monster> requirement in quest.MonsterRequirements)
                        {
                            // reset completed counts
                            requirement.CompletedCount = 0;

                            // check monster kills
                            Monster monster = requirement.Content;
                            if (party.MonsterKills.ContainsKey(monster.AssetName))
                                requirement.CompletedCount = party.MonsterKills[monster.AssetName];
                        }

                        // check gear counts
                        foreach (QuestRequirement<Gear> requirement in quest.GearRequirements)
                        {
                            // reset completed counts
                            requirement.CompletedCount = 0;

                            // check gear counts
                            foreach (ContentEntry<Gear> item in singleton.party.Inventory)
                            {
                                // if same item (equal gear: the requirement rebuilds its own object)
                                if (item.Content.Equals(requirement.Content))
                                    requirement.CompletedCount += item.Count;
                            }
                        }

                        // inspect requirement
                        if (quest.AreRequirementsMet)
                        {
                            // remove counts required
                            foreach (QuestRequirement<Gear> requirement in quest.GearRequirements)
                            {
                                // get gear to remove
                                Gear gear = requirement.Content;

                                // remove it from inventory
                                singleton.party.RemoveFromInventory(gear, requirement.Count);
                            }

                            if (string.IsNullOrEmpty(quest.DestinationMapContentName))
                            {
                                // complete this quest
                                quest.Stage = Quest.QuestStage.Rewardable;

                                // message?
                                if (!string.IsNullOrEmpty(quest.CompletionMessage))
                                {
                                    // add screen
                                    DialogueScreen dialogueScreen = new DialogueScreen();
                                    dialogueScreen.TitleText = "Quest Complete";
                                    dialogueScreen.DialogueText = quest.CompletionMessage;
                                    ScreenManager.AddScreen(dialogueScreen);
                                }

                                return;
                            }
                            else
                            {
                                // complete this quest
                                quest.Stage = Quest.QuestStage.DestinationMap;
                            }
                        }
                        break;

                    case Quest.QuestStage.DestinationMap:
                        break;

                    case Quest.QuestStage.Rewardable:
                        // reward the player
                        RewardsScreen rewardScreen = new RewardsScreen(RewardsScreen.RewardScreenMode.Quest, Quest.ExperienceReward, Quest.GoldReward, Quest.GearRewards);
                        screenManager.AddScreen(rewardScreen);

                        // move to next quest
                        currentQuestIndex++;
                        quest = null;
                        break;
                }
            }
        }

        /// <summary>
        /// Removes a chest from the current map or quest until a map change occurs
        /// </summary>
        /// <param name="mapEntry">The chest entry to remove</param>
        public static void RemoveChest(MapEntry<Chest> mapEntry)
        {
            if (mapEntry == null)
                return;

            // check for chest on map first, not foundmap first, some quests have landmarks
            if (TileEngine.Map != null)
            {
                // remove all copies
                int removedCount = 0;
                for (int i = 0; i < TileEngine.Map.ChestEntries.Count; i++)
                {
                    // if match is removed
                    if (TileEngine.Map.ChestEntries[i].ContentName == mapEntry.ContentName &&
                        TileEngine.Map.ChestEntries[i].MapPosition == mapEntry.MapPosition)
                    {
                        // remove chest at current position
                        TileEngine.Map.ChestEntries.RemoveAt(i--);
                        removedCount++;
                    }
                }

                // record removals
                if (removedCount > 0)
                {
                    // create map location
                    MapLocation mapLocation = new MapLocation();

                    // set content name
                    mapLocation.MapName = TileEngine.Map.AssetName;

                    // set position
                    mapLocation.TilePositionX = mapEntry.MapPosition.X;
                    mapLocation.TilePositionY = mapEntry.MapPosition.Y;

                    // add to removed map chest list
                    singleton.removedMapChests.Add(mapLocation);
                    return;
                }
            }

            // check for quest chest second
            if (singleton.quest != null)
            {
                // remove all copies
                int removedCount = 0;
                for (int i = 0; i < singleton.quest.ChestEntries.Count; i++)
                {
                    // if match is removed
                    if (singleton.quest.ChestEntries[i].ContentName == mapEntry.ContentName &&
                        singleton.quest.ChestEntries[i].MapPosition == mapEntry.MapPosition && 
                        TileEngine.Map.AssetName.EndsWith(singleton.quest.ChestEntries[i].MapContentName))
                    {
                        // remove chest at current position
                        singleton.quest.ChestEntries.RemoveAt(i--);
                        removedCount++;
                    }
                }

                // record removals
                if (removedCount > 0)
                {
                    // create map location
                    MapLocation mapLocation = new MapLocation();

                    // set content name
                    mapLocation.MapName = TileEngine.Map.AssetName;

                    // set position
                    mapLocation.TilePositionX = mapEntry.MapPosition.X;
                    mapLocation.TilePositionY = mapEntry.MapPosition.Y;

                    // add to removed quest chest list
                    singleton.removedQuestChests.Add(mapLocation);
                }
            }
        }

        /// <summary>
        /// Removes a fixed combat from the current map or quest until a map change occurs
        /// </summary>
        /// <param name="mapEntry">The map entry to remove</param>
        public static void RemoveFixedCombat(MapEntry<FixedCombat> mapEntry)
        {
            if ( mapEntry == null)
                return;

            // check if current map has it, not if the quest was started new on this map
            if (TileEngine.Map != null)
            {
                // remove all copies
                int removedCount = 0;
                for (int i = 0; i < TileEngine.Map.FixedCombatEntries.Count; i++)
                {
                    // if match is removed
                    if (TileEngine.Map.FixedCombatEntries[i].ContentName == mapEntry.ContentName &&
                        TileEngine.Map.FixedCombatEntries[i].MapPosition == mapEntry.MapPosition)
                    {
                        // remove chest at current position
                        TileEngine.Map.FixedCombatEntries.RemoveAt(i--);
                        removedCount++;
                    }
                }

                // record removals
                if (removedCount > 0)
                {
                    // create map location
                    WorldEntry<FixedCombat> worldEntry = new WorldEntry<FixedCombat>();

                    // copy world entry to a world entry
                    worldEntry.Content = mapEntry.Content;
                    worldEntry.ContentName = mapEntry.ContentName;
                    worldEntry.Count = mapEntry.Count;
                    worldEntry.Direction = mapEntry.Direction;
                    worldEntry.MapContentName = TileEngine.Map.AssetName;
                    worldEntry.MapPosition = mapEntry.MapPosition;

                    // add to removed map chest list
                    singleton.removedMapFixedCombats.Add(worldEntry);
                    return;
                }
            }

            // check quest fixed combat
            if (singleton.quest != null)
            {
                // remove all copies
                int removedCount = 0;
                for (int i = 0; i < singleton.quest.FixedCombatEntries.Count; i++)
                {
                    // if match is removed
                    if (singleton.quest.FixedCombatEntries[i].ContentName == mapEntry.ContentName &&
                        singleton.quest.FixedCombatEntries[i].MapPosition == mapEntry.MapPosition &&
                        TileEngine.Map.AssetName.EndsWith(singleton.quest.FixedCombatEntries[i].MapContentName))
                    {
                        // remove chest at current position
                        singleton.quest.FixedCombatEntries.RemoveAt(i--);
                        removedCount++;
                    }
                }

                // record removals
                if (removedCount > 0)
                {
                    // create map location
                    WorldEntry<FixedCombat> worldEntry = new WorldEntry<FixedCombat>();

                    // copy world entry to a world entry
                    worldEntry.Content = mapEntry.Content;
                    worldEntry.ContentName = mapEntry.ContentName;
                    worldEntry.Count = mapEntry.Count;
                    worldEntry.Direction = mapEntry.Direction;
                    worldEntry.MapContentName = TileEngine.Map.AssetName;
                    worldEntry.MapPosition = mapEntry.MapPosition;

                    // add to removed map chest list
                    singleton.removedQuestFixedCombats.Add(worldEntry);
                }
            }

        }

        /// <summary>
        /// Removes a player from the current map or quest until a map change occurs
        /// </summary>
        /// <param name="mapEntry">The map entry to remove</param>
        public static void RemovePlayerNpc(MapEntry<Player> mapEntry)
        {
            if (mapEntry == null)
                return;

            // check for chest on map first, not foundmap first, some quests have landmarks
            if (TileEngine.Map != null)
            {
                // remove all copies
                int removedCount = 0;
                for (int i = 0; i < TileEngine.Map.PlayerNpcEntries.Count; i++)
                {
                    // if match is removed
                    if (TileEngine.Map.PlayerNpcEntries[i].ContentName == mapEntry.ContentName &&
                        TileEngine.Map.PlayerNpcEntries[i].MapPosition == mapEntry.MapPosition)
                    {
                        // remove chest at current position
                        TileEngine.Map.PlayerNpcEntries.RemoveAt(i--);
                        removedCount++;
                    }
                }

                // record removals
                if (removedCount > 0)
                {
                    // create map location
                    WorldEntry<Player> worldEntry = new WorldEntry<Player>();

                    // copy world entry to a world entry
                    worldEntry.Content = mapEntry.Content;
                    worldEntry.ContentName = mapEntry.ContentName;
                    worldEntry.Count = mapEntry.Count;
                    worldEntry.Direction = mapEntry.Direction;
                    worldEntry.MapContentName = TileEngine.Map.AssetName;
                    worldEntry.MapPosition = mapEntry.MapPosition;

                    // add to removed players NPC list
                    singleton.removedMapPlayerNpcs.Add(worldEntry);
                }
            }
        }

        /// <summary>
        /// Records a chest's contents for if the game is saved
        /// </summary>
        /// <param name="mapEntry">The chest entry to use</param>
        public static void StoreModifiedChest(MapEntry<Chest> mapEntry)
        {
            if (mapEntry == null || mapEntry.Content == null)
                throw new ArgumentNullException("mapEntry");

            // check if an ordinary chest
            if (TileEngine.Map != null)
            {
                // find matching chest map entry
                bool mapEntryFound = false;
                foreach (MapEntry<Chest> entry in TileEngine.Map.ChestEntries)
                {
                    // if entry removed
                    if (entry.ContentName == mapEntry.ContentName && entry.MapPosition == mapEntry.MapPosition)
                        mapEntryFound = true;
                }

                // add to modified list if found
                if (mapEntryFound)
                {
                    // remove currently modified chests
                    for (int i = 0; i < singleton.modifiedMapChests.Count; i++)
                    {
                        // check if same
                        if (TileEngine.Map.AssetName.EndsWith(singleton.modifiedMapChests[i].Location.MapName) &&
                            singleton.modifiedMapChests[i].Location.TilePositionX == mapEntry.MapPosition.X &&
                            singleton.modifiedMapChests[i].Location.TilePositionY == mapEntry.MapPosition.Y)
                        {
                            singleton.modifiedMapChests.RemoveAt(i--);
                        }
                    }

                    // get chest from content
                    Chest chest = mapEntry.Content;

                    // get gear counts from chest entriies
                    Dictionary<string, int> gearCounts = chest.Entries.ToDictionary(entry => entry.Content.AssetName, entry => entry.Count);

                    // create modfied chest
                    ModifiedChest modifiedChest = new ModifiedChest()
                    {
                        Location = new MapLocation()
                        {
                            MapName = TileEngine.Map.AssetName,
                            TilePositionX = mapEntry.MapPosition.X,
                            TilePositionY = mapEntry.MapPosition.Y
                        },
                        Gold = chest.Gold,
                        ItemCounts = chest.OriginalEntries.Select(originalEntry =>
                            gearCounts.ContainsKey(originalEntry.Content.AssetName) ?
                            gearCounts[originalEntry.Content.AssetName] :
                            0).ToList()
                    };

                    // add to modified map chests
                    singleton.modifiedMapChests.Add(modifiedChest);
                    return;
                }
            }

            // remove from quest chest
            if (singleton.quest != null)
            {
                // find matching chest map quest entry
                bool questEntryFound = false;
                foreach (WorldEntry<Chest> entry in singleton.quest.ChestEntries)
                {
                    // if entry removed
                    if (entry.ContentName == mapEntry.ContentName && entry.MapPosition == mapEntry.MapPosition &&
                        TileEngine.Map.AssetName.EndsWith(entry.MapContentName))
                        questEntryFound = true;
                }

                // add to modified list if found
                if (questEntryFound)
                {
                    // remove currently modified chests
                    for (int i = 0; i < singleton.modifiedQuestChests.Count; i++)
                    {
                        // check if same
                        if (TileEngine.Map.AssetName.Equals(singleton.modifiedQuestChests[i].Location.MapName) &&
                            singleton.modifiedQuestChests[i].Location.TilePositionX == mapEntry.MapPosition.X &&
                            singleton.modifiedQuestChests[i].Location.TilePositionY == mapEntry.MapPosition.Y)
                        {
                            singleton.modifiedQuestChests.RemoveAt(i--);
                        }
                    }

                    // get chest from content
                    Chest chest = mapEntry.Content;

                    // get gear counts from chest entriies
                    Dictionary<string, int> gearCounts = chest.Entries.ToDictionary(entry => entry.Content.AssetName, entry => entry.Count);

                    // create modfied chest
                    ModifiedChest modifiedChest = new ModifiedChest()
                    {
                        Location = new MapLocation()
                        {
                            MapName = TileEngine.Map.AssetName,
                            TilePositionX = mapEntry.MapPosition.X,
                            TilePositionY = mapEntry.MapPosition.Y
                        },
                        Gold = chest.Gold,
                        ItemCounts = chest.OriginalEntries.Select(originalEntry =>
                            gearCounts.ContainsKey(originalEntry.Content.AssetName) ?
                            gearCounts[originalEntry.Content.AssetName] :
                            0).ToList()
                    };

                    // add to modified map chests
                    singleton.modifiedQuestChests.Add(modifiedChest);
                }
            }
        }

        /// <summary>
        /// Modifies a map for removed chest entries
        /// </summary>
        /// <param name="map"></param>
        private void ModifyMap(Map map)
        {
            // check map
            if (map == null)
                throw (new ArgumentNullException("map"));

            // check removed map chests
            if (removedMapChests != null && removedMapChests.Count > 0)
            {
                // remove matching map chest entries
                for (int i = 0; i < map.ChestEntries.Count; i++)
                {
                    // check if map chest entry matches a removed map chest
                    bool removedChest = false;
                    foreach (MapLocation removedMapEntry in removedMapChests)
                    {
                        // check if map and position are the same
                        if (map.AssetName.Equals(removedMapEntry.MapName) &&
                            removedMapEntry.TilePositionX == map.ChestEntries[i].MapPosition.X &&
                            removedMapEntry.TilePositionY == map.ChestEntries[i].MapPosition.Y)
                        {
                            removedChest = true;
                        }
                    }

                    // remove chest from map
                    if (removedChest)
                    {
                        map.ChestEntries.RemoveAt(i);
                        i--;
                    }
                }
            }

            // check removed map fixed combats
            if (removedMapFixedCombats != null && removedMapFixedCombats.Count > 0)
            {
                // remove matching map fixed combat entries
                for (int i = 0; i < map.FixedCombatEntries.Count; i++)
                {
                    // check if map world entry matches a removed map fixed combat
                    bool removedWorldEntry = false;
                    foreach (WorldEntry<FixedCombat> removedMapEntry in removedMapFixedCombats)
                    {
                        // check if map, content name, and position are the same
                        if (map.AssetName.EndsWith(removedMapEntry.MapContentName) &&
                            removedMapEntry.ContentName == map.FixedCombatEntries[i].ContentName &&
                            removedMapEntry.MapPosition == map.FixedCombatEntries[i].MapPosition)
                        {
                            removedWorldEntry = true;
                        }
                    }

                    // remove fixed combat from map
                    if (removedWorldEntry)
                    {
                        map.FixedCombatEntries.RemoveAt(i);
                        i--;
                    }
                }
            }

            // check removed map player npcs
            if (removedMapPlayerNpcs != null && removedMapPlayerNpcs.Count > 0)
            {
                // remove matching map fixed combat entries
                for (int i = 0; i < map.PlayerNpcEntries.Count; i++)
                {
                    // check if map world entry matches a removed map player npc
                    bool removedWorldEntry = false;
                    foreach (WorldEntry<Player> removedMapEntry in removedMapPlayerNpcs)
                    {
                        // check if map, content name, and position are the same
                        if (map.AssetName.EndsWith(removedMapEntry.MapContentName) &&
                            removedMapEntry.ContentName == map.PlayerNpcEntries[i].ContentName &&
                            removedMapEntry.MapPosition == map.PlayerNpcEntries[i].MapPosition)
                        {
                            removedWorldEntry = true;
                        }
                    }

                    // remove fixed combat from map
                    if (removedWorldEntry)
                    {
                        map.PlayerNpcEntries.RemoveAt(i);
                        i--;
                    }
                }

                // remove matching quest player npc entries
                for (int i = 0; i < map.PlayerNpcEntries.Count; i++)
                {
                    // check if map world entry matches a removed quest player npc
                    bool removedWorldEntry = false;
                    foreach (WorldEntry<Player> removedMapEntry in removedMapPlayerNpcs)
                    {
                        // check if map, content name, and position are the same
                        if (map.AssetName.EndsWith(removedMapEntry.MapContentName) &&
                            removedMapEntry.ContentName == map.PlayerNpcEntries[i].ContentName &&
                            removedMapEntry.MapPosition == map.PlayerNpcEntries[i].MapPosition)
                        {
                            removedWorldEntry = true;
                        }
                    }

                    // remove fixed combat from map
                    if (removedWorldEntry)
                    {
                        map.PlayerNpcEntries.RemoveAt(i);
                        i--;
                    }
                }
            }

            // check modified map chests
            if (modifiedMapChests != null && modifiedMapChests.Count > 0)
            {
                // modify matching map chest entries
                foreach (MapEntry<Chest> mapEntry in map.ChestEntries)
                {
                    // find modfified map chest entry
                    ModifiedChest modifiedChest = null;
                    foreach (ModifiedChest modifiedMapEntry in modifiedMapChests)
                    {
                        // if modified equals current
                        if (map.AssetName.Equals(modifiedMapEntry.Location.MapName) &&
                            modifiedMapEntry.Location.TilePositionX == mapEntry.MapPosition.X &&
                            modifiedMapEntry.Location.TilePositionY == mapEntry.MapPosition.Y)
                        {
                            // found modified info
                            modifiedChest = modifiedMapEntry;
                        }
                    }

                    // change chest entry with modified data
                    if (modifiedChest != null)
                        ModifyChest(mapEntry.Content, modifiedChest);
                }
            }
        }

        /// <summary>
        /// Used to modify a quest for removed chest entries
        /// </summary>
        /// <param name="quest">The quest to modify</param>
        private void ModifyQuest(Quest quest)
        {
            // check quest
            if (quest == null)
                throw (new ArgumentNullException("quest"));

            // check removed map chests
            if (removedQuestChests != null && removedQuestChests.Count > 0)
            {
                // remove matching map chest entries
                for (int i = 0; i < quest.ChestEntries.Count; i++)
                {
                    // check if map chest entry matches a removed map chest
                    bool removedChest = false;
                    foreach (MapLocation removedMapEntry in removedQuestChests)
                    {
                        // check if map and position are the same
                        if (removedMapEntry.MapName.Equals(quest.ChestEntries[i].MapContentName) &&
                            removedMapEntry.TilePositionX == quest.ChestEntries[i].MapPosition.X &&
                            removedMapEntry.TilePositionY == quest.ChestEntries[i].MapPosition.Y)
                        {
                            removedChest = true;
                        }
                    }

                    // remove chest from map
                    if (removedChest)
                    {
                        quest.ChestEntries.RemoveAt(i);
                        i--;
                    }
                }
            }

            // check removed quest fixed combats
            if (removedQuestFixedCombats != null && removedQuestFixedCombats.Count > 0)
            {
                // remove matching world entries
                for (int i = 0; i < quest.FixedCombatEntries.Count; i++)
                {
                    // check if map world entry matches a removed map fixed combat
                    bool removedWorldEntry = false;
                    foreach (WorldEntry<FixedCombat> removedMapEntry in removedQuestFixedCombats)
                    {
                        // check if map, content name, and position are the same
                        if (removedMapEntry.MapContentName.EndsWith(quest.FixedCombatEntries[i].MapContentName) &&
                            removedMapEntry.ContentName == quest.FixedCombatEntries[i].ContentName &&
                            removedMapEntry.MapPosition == quest.FixedCombatEntries[i].MapPosition)
                        {
                            removedWorldEntry = true;
                        }
                    }

                    // remove fixed combat from quest
                    if (removedWorldEntry)
                    {
                        quest.FixedCombatEntries.RemoveAt(i);
                        i--;
                    }
                }
            }

            // check modified quest chests
            if (modifiedQuestChests != null && modifiedQuestChests.Count > 0)
            {
                // modify matching map chest entries
                foreach (WorldEntry<Chest> mapEntry in quest.ChestEntries)
                {
                    // find modfified map chest entry
                    ModifiedChest modifiedChest = null;
                    foreach (ModifiedChest modifiedQuestEntry in modifiedQuestChests)
                    {
                        // if modified equals current
                        if (modifiedQuestEntry.Location.MapName == mapEntry.MapContentName &&
                            modifiedQuestEntry.Location.TilePositionX == mapEntry.MapPosition.X &&
                            modifiedQuestEntry.Location.TilePositionY == mapEntry.MapPosition.Y)
                        {
                            // found modified info
                            modifiedChest = modifiedQuestEntry;
                        }
                    }

                    // change chest entry with modified data
                    if (modifiedChest != null)
                        ModifyChest(mapEntry.Content, modifiedChest);
                }
            }
        }

        /// <summary>
        /// Allows a chest entry to be modified 
        /// </summary>
        /// <param name="chest">The chest to modify</param>
        /// <param name="modifiedChestEntry">The modified data to apply</param>
        private void ModifyChest(Chest chest, ModifiedChest modifiedChestEntry)
        {
            // check chest and modified entry for null
            if (chest == null || modifiedChestEntry == null)
                return;

            // the counts are of the generated entries: a freshly loaded chest is generated first
            if (!chest.Generated)
                ChestGenerator.GenerateChest(chest);

            // loop through each chest entry
            chest.Gold = modifiedChestEntry.Gold;
            for (int i = 0; i < chest.Entries.Count; i++)
                chest.Entries[i].Count = modifiedChestEntry.ItemCounts[i];

            // remove empty entries
            chest.Entries.RemoveAll(Entry => Entry.Count == 0);
        }

        /// <summary>
        /// Gets the master screen manager
        /// </summary>
        public static ScreenManager ScreenManager
        {
            get
            {
                if (singleton == null)
                    return (null);

                return (singleton.screenManager);
            }
        }

        /// <summary>
        /// Updates the input boxes on the gameplay screen
        /// </summary>
        public static void UpdateGameplayScreenInputBoxes()
        {
            singleton.gameplayScreen.UpdateInputBoxes();
        }

        /// <summary>
        /// Gets the game's hud
        /// </summary>
        public static Hud Hud
        {
            get
            {
                if (singleton == null)
                    return null;

                return singleton.hud;
            }
        }

        /// <summary>
        /// Gets if a session is currently in progress
        /// </summary>
        public static bool IsActive
        {
            get
            {
                return singleton != null;
            }
        }

        /// <summary>
        /// Creates a game session from a singlton, screen manager, and gameplay screen
        /// </summary>
        /// <param name="screenManager">The master screen manager to create the map generation and HUD on</param>
        /// <param name="gameplayScreen">The master gameplay screen synchronize with the master screen manager</param>
        private Session(ScreenManager screenManager, GameplayScreen gameplayScreen)
        {
            if (screenManager == null)
                throw new ArgumentNullException("screenManager");

            if (gameplayScreen == null)
                throw new ArgumentNullException("gameplayScreen");

            this.screenManager = screenManager;
            this.gameplayScreen = gameplayScreen;

            hud = new Hud(screenManager);
            hud.LoadContent();

            startTime = DateTime.Now;
        }

        /// <summary>
        /// Updates the singleton if it exists; respecting pauses and turn-based games
        /// </summary>
        /// <param name="gameTime"></param>
        public static void Update(GameTime gameTime)
        {
            if (singleton == null)
                return;

            if (CombatEngine.IsActive)
            {
                CombatEngine.Update(gameTime);
            }
            else
            {
                singleton.UpdateQuest();
                TileEngine.Update(gameTime);
            }
        }

        /// <summary>
        /// Draws the singleton if it exists; determining if combat is active
        /// </summary>
        /// <param name="gameTime"></param>
        public static void Draw(GameTime gameTime)
        {
            if (singleton == null)
                return;

            if (CombatEngine.IsActive)
            {
                // draw the combat background texture
                if (TileEngine.Map.CombatTexture != null)
                {
                    // get sprite batch
                    SpriteBatch spriteBatch = ScreenManager.GetAndBeginSpriteBatchNoScale(SpriteSortMode.Deferred, null);

                    // draw combat texture
                    spriteBatch.Draw(TileEngine.Map.CombatTexture, Vector2.Zero, Color.White);

                    // end sprite batch
                    spriteBatch.End();
                }

                // draw combat
                CombatEngine.Draw(gameTime);
            }
            else
            {
                // draw non-combat
                singleton.DrawNonCombat(gameTime);
            }

            // draw HUD
            singleton.hud.Draw();
        }

        /// <summary>
        /// Draws the singleton if it exists; ignoring combat engine. Used for screenshots
        /// </summary>
        /// <param name="gameTime"></param>
        public static void DrawNonCombatForScreenshot(GameTime gameTime)
        {
            if (singleton == null)
                return;

            // draw non-combat
            singleton.DrawNonCombat(gameTime);

            // draw HUD
            singleton.hud.Draw();
        }

        /// <summary>
        /// Draws graphics when no battle is active
        /// </summary>
        /// <param name="gameTime">The master game time</param>
        private void DrawNonCombat(GameTime gameTime)
        {
            // begin normal sprite batch
            SpriteBatch spriteBatch = ScreenManager.GetAndBeginSpriteBatchNoScale(SpriteSortMode.Deferred, null);

            // check if texture can be drawn
            if (TileEngine.Map.Texture != null)
            {
                // draw layers
                TileEngine.DrawLayers(spriteBatch, true, true, false);

                // draw shadows
                DrawShadows(spriteBatch);
            }

            // end normal sprite batch
            spriteBatch.End();

            // begin depth sorted sprite batch
            ScreenManager.GetAndBeginSpriteBatchNoScale(SpriteSortMode.BackToFront, BlendState.AlphaBlend);


            // draw all map players
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            Player player = party.Players[0];
            Vector2 tileOffset = TileEngine.PartyLeaderPosition.ScreenPosition;
            player.Direction = TileEngine.PartyLeaderPosition.Direction;
            player.ResetAnimation(TileEngine.PartyLeaderPosition.IsMoving);
            switch (player.State)
            {
                case Character.CharacterState.Still:
                    if (player.MapSprite != null)
                    {
                        player.MapSprite.UpdateAnimation(elapsedTime);
                        player.MapSprite.Draw(spriteBatch, tileOffset, 1 - (tileOffset.Y / TileEngine.Viewport.Height));
                    }
                    break;

                case Character.CharacterState.Walking:
                    if (player.WalkingSprite != null)
                    {
                        player.WalkingSprite.UpdateAnimation(elapsedTime);
                        player.WalkingSprite.Draw(spriteBatch, tileOffset, 1 - (tileOffset.Y / TileEngine.Viewport.Height));
                    }
                    else if (player.MapSprite != null)
                    {
                        player.MapSprite.UpdateAnimation(elapsedTime);
                        player.MapSprite.Draw(spriteBatch, tileOffset, 1 - (tileOffset.Y / TileEngine.Viewport.Height));
                    }
                    break;
            }

            // for each player NPC
            foreach (MapEntry<Player> entry in TileEngine.Map.PlayerNpcEntries)
            {
                // check content
                if (entry.Content != null)
                {
                    // draw player 2
                    Vector2 entryOffset = TileEngine.GetScreenPosition(entry.MapPosition);
                    entry.Content.ResetAnimation(false);
                    switch (entry.Content.State)
                    {
                        case Character.CharacterState.Still:
                            if (entry.Content.MapSprite != null)
                            {
                                entry.Content.MapSprite.UpdateAnimation(elapsedTime);
                                entry.Content.MapSprite.Draw(spriteBatch, entryOffset, 1 - (entryOffset.Y / TileEngine.Viewport.Height));
                            }
                            break;

                        case Character.CharacterState.Walking:
                            if (entry.Content.WalkingSprite != null)
                            {
                                entry.Content.WalkingSprite.UpdateAnimation(elapsedTime);
                                entry.Content.WalkingSprite.Draw(spriteBatch, entryOffset, 1 - (entryOffset.Y / TileEngine.Viewport.Height));
                            }
                            else if (entry.Content.MapSprite != null)
                            {
                                entry.Content.MapSprite.UpdateAnimation(elapsedTime);
                                entry.Content.MapSprite.Draw(spriteBatch, entryOffset, 1 - (entryOffset.Y / TileEngine.Viewport.Height));
                            }
                            break;
                    }
                }
            }

            // for each quest NPC
            foreach (MapEntry<QuestNpc> entry in TileEngine.Map.QuestNpcEntries)
            {
                // check content
                if (entry.Content != null)
                {
                    // draw quest NPC
                    Vector2 entryOffset = TileEngine.GetScreenPosition(entry.MapPosition);
                    entry.Content.ResetAnimation(false);
                    switch (entry.Content.State)
                    {
                        case Character.CharacterState.Still:
                            if (entry.Content.MapSprite != null)
                            {
                                entry.Content.MapSprite.UpdateAnimation(elapsedTime);
                                entry.Content.MapSprite.Draw(spriteBatch, entryOffset, 1 - (entryOffset.Y / TileEngine.Viewport.Height));
                            }
                            break;

                        case Character.CharacterState.Walking:
                            if (entry.Content.WalkingSprite != null)
                            {
                                entry.Content.WalkingSprite.UpdateAnimation(elapsedTime);
                                entry.Content.WalkingSprite.Draw(spriteBatch, entryOffset, 1 - (entryOffset.Y / TileEngine.Viewport.Height));
                            }
                            else if (entry.Content.MapSprite != null)
                            {
                                entry.Content.MapSprite.UpdateAnimation(elapsedTime);
                                entry.Content.MapSprite.Draw(spriteBatch, entryOffset, 1 - (entryOffset.Y / TileEngine.Viewport.Height));
                            }
                            break;
                    }
                }
            }

            // draw map fixed combat tiles if valid
            foreach (MapEntry<FixedCombat> entry in TileEngine.Map.FixedCombatEntries)
            {
                // check for fixed combat
                if (entry.Content != null && entry.Content.Entries.Count > 0)
                {
                    // draw fixed combat with slime
                    Vector2 entryOffset = TileEngine.GetScreenPosition(entry.MapPosition);
                    entry.MapSprite.UpdateAnimation(elapsedTime);
                    entry.MapSprite.Draw(spriteBatch, entryOffset, 1 - (entryOffset.Y / TileEngine.Viewport.Height));
                }
            }


            // draw fixed combat tiles if valid
            if (quest != null)
            {
                if (quest.Stage == Quest.QuestStage.Active || quest.Stage == Quest.QuestStage.DestinationMap)
                {
                    // draw quest fixed combat tiles if valid
                    foreach (WorldEntry<FixedCombat> entry in quest.FixedCombatEntries)
                    {
                        // check for fixed combat
                        if (entry.Content != null && entry.Content.Entries.Count > 0 && TileEngine.Map.AssetName.EndsWith(entry.MapContentName))
                        {
                            // draw fixed combat with slime
                            Vector2 entryOffset = TileEngine.GetScreenPosition(entry.MapPosition);
                            entry.MapSprite.UpdateAnimation(elapsedTime);
                            entry.MapSprite.Draw(spriteBatch, entryOffset, 1 - (entryOffset.Y / TileEngine.Viewport.Height));
                        }
                    }
                }
            }

            // show chests
            foreach (MapEntry<Chest> entry in TileEngine.Map.ChestEntries)
            {
                // check chest for content
                if (entry.Content != null)
                {
                    // draw chest sprite
                    Vector2 originalPosition = TileEngine.GetScreenPosition(entry.MapPosition);
                    spriteBatch.Draw(entry.Content.Texture, originalPosition, null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, MathHelper.Clamp(1 - (originalPosition.Y / TileEngine.Viewport.Height), 0, 1));
                }
            }

            // draw quest chests
            if (quest != null)
            {
                if (quest.Stage == Quest.QuestStage.Active || quest.Stage == Quest.QuestStage.DestinationMap)
                {
                    // draw quest chests
                    foreach (WorldEntry<Chest> entry in quest.ChestEntries)
                    {
                        // check chest for content
                        if (entry.Content != null && TileEngine.Map.AssetName.EndsWith(entry.MapContentName))
                        {
                            // draw chest sprite
                            Vector2 originalPosition = TileEngine.GetScreenPosition(entry.MapPosition);
                            spriteBatch.Draw(entry.Content.Texture, originalPosition, null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, MathHelper.Clamp(1 - (originalPosition.Y / TileEngine.Viewport.Height), 0, 1));
                        }
                    }
                }
            }

            // end depth sorted sprite batch
            spriteBatch.End();


            // begin normal sprite batch
            ScreenManager.GetAndBeginSpriteBatchNoScale(SpriteSortMode.Deferred, null);

            // check texture for drawing
            if (TileEngine.Map.Texture != null)
            {
                // draw foreground layer
                TileEngine.DrawLayers(spriteBatch, false, false, true);
            }

            // end normal sprite batch
            spriteBatch.End();

            // begin overlay sprite batch
            ScreenManager.GetAndBeginSpriteBatchNoScale(SpriteSortMode.Deferred, null);

            // draw arrows if drawn
            if (TileEngine.MovementArrow != null && !InfiniteCaveGame.JoystickControl)
            {
                // draw arrows
                TileEngine.DrawArrows(spriteBatch);
            }

            // end overlay sprite batch
            spriteBatch.End();
        }

        /// <summary>
        /// Draws shadows using the current map and party's appearance
        /// </summary>
        /// <param name="spriteBatch">The sprite batch to draw with</param>
        private void DrawShadows(SpriteBatch spriteBatch)
        {
            // get player
            Player player = party.Players[0];

            // draw player shadow
            if (player.ShadowTexture != null)
            {
                // draw shadow
                spriteBatch.Draw(player.ShadowTexture, TileEngine.PartyLeaderPosition.ScreenPosition, null, Color.White, 0f, new Vector2((player.ShadowTexture.Width - TileEngine.Map.TileSize.X) / 2, (player.ShadowTexture.Height - TileEngine.Map.TileSize.Y) / 2 - player.ShadowTexture.Height / 6), 1, SpriteEffects.None, 1);
            }

            // draw non-party players in world
            foreach (MapEntry<Player> entry in TileEngine.Map.PlayerNpcEntries)
            {
                if (entry.Content != null)
                {
                    if (entry.Content.ShadowTexture != null)
                    {
                        // get original tile position of player2 character
                        Vector2 originalPosition = TileEngine.GetScreenPosition(entry.MapPosition);

                        // draw shadow
                        spriteBatch.Draw(entry.Content.ShadowTexture, originalPosition, null, Color.White, 0f, new Vector2((entry.Content.ShadowTexture.Width - TileEngine.Map.TileSize.X) / 2, (entry.Content.ShadowTexture.Height - TileEngine.Map.TileSize.Y) / 2 - entry.Content.ShadowTexture.Height / 6), 1, SpriteEffects.None, 1);
                    }
                }
            }

            // draw quest NPCs in world
            foreach (MapEntry<QuestNpc> entry in TileEngine.Map.QuestNpcEntries)
            {
                if (entry.Content != null)
                {
                    if (entry.Content.ShadowTexture != null)
                    {
                        // get original tile position of player2 character
                        Vector2 originalPosition = TileEngine.GetScreenPosition(entry.MapPosition);

                        // draw shadow
                        spriteBatch.Draw(entry.Content.ShadowTexture, originalPosition, null, Color.White, 0f, new Vector2((entry.Content.ShadowTexture.Width - TileEngine.Map.TileSize.X) / 2, (entry.Content.ShadowTexture.Height - TileEngine.Map.TileSize.Y) / 2 - entry.Content.ShadowTexture.Height / 6), 1, SpriteEffects.None, 1);
                    }
                }
            }

            // draw fixed combat tiles if valid
            foreach (MapEntry<FixedCombat> entry in TileEngine.Map.FixedCombatEntries)
            {
                // check for fixed combat
                if (entry.Content != null && entry.Content.Entries.Count > 0)
                {
                    // draw fixed combat with slime
                    Monster monster = entry.Content.Entries[0].Content;
                    if (monster.ShadowTexture != null)
                    {
                        // get original tile position of player2 character
                        Vector2 originalPosition = TileEngine.GetScreenPosition(entry.MapPosition);

                        // draw shadow
                        spriteBatch.Draw(monster.ShadowTexture, originalPosition, null, Color.White, 0f, new Vector2((monster.ShadowTexture.Width - TileEngine.Map.TileSize.X) / 2, (monster.ShadowTexture.Height - TileEngine.Map.TileSize.Y) / 2 - monster.ShadowTexture.Height / 6), 1, SpriteEffects.None, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Starts a new game session by first ending the singleton session and generating a new one
        /// </summary>
        /// <param name="gameStartDescription">The description of party members and world to build from</param>
        /// <param name="screenManager">The master screen manager</param>
        /// <param name="gameplayScreen"></param>
        public static void StartNewSession(GameStartDescription gameStartDescription, ScreenManager screenManager, GameplayScreen gameplayScreen)
        {
            // check game start description
            if (gameStartDescription == null)
                throw new ArgumentNullException("gameStartDescripton");

            // check screen manager
            if (screenManager == null)
                throw new ArgumentNullException("screenManager");

            // check gameplay screen
            if (gameplayScreen == null)
                throw new ArgumentNullException("gameplayScreen");

            // end any existing session
            EndSession();

            // start new game
            Random seed = new Random();

            // create gameplay object
            singleton = new Session(screenManager, gameplayScreen);
            singleton.loadedSuccessfully = false;

            // set save settings
            singleton.saveSlot = -1;


            // generate hash codes for case dungeons
            singleton.dungeonSeed = seed.Next();
            singleton.equipmentSeed = seed.Next();
            singleton.deepestFloor = 1;
            singleton.deepestLevel = 1;
            singleton.deepestPortalFloor = -1;
            singleton.deepestPortalLevel = -1;
            singleton.elapsedSeconds = 0;
            singleton.originalGuid = InfiniteCaveGame.PlayerGuid;

            // change the map
            ChangeMap(gameStartDescription.MapContentName, null);
            ContentManager content = singleton.screenManager.Game.Content;

            // generate the party
            singleton.party = new Party(gameStartDescription, content, seed.Next());

            // equip each player with initial equipment
            foreach (Player player in singleton.party.Players)
            {
                // generate each piece of equipment
                foreach (String contentName in player.InitialEquipmentContentNames)
                {
                    player.Equip((Equipment)GearGenerator.GenerateGear(contentName, 1, seed.Next()));
                }
            }

            // calcualte initial equipment stats
            singleton.party.partyCalculator.RecalculateStats(false);

            // set up quest line
            singleton.questLine = (content.Load<QuestLine>(Path.Combine("Quests\\QuestLines", gameStartDescription.QuestLineContentName))).Clone() as QuestLine;

            // set loaded successfully for global score posting
            singleton.loadedSuccessfully = true;

            // submit lead score
            SubmitLeaderboardPost(LeaderboardService.GameState.NEW_GAME);
        }

        /// <summary>
        /// Ends any existing game session
        /// </summary>
        public static void EndSession()
        {
            // exit gameplay screen
            if (singleton != null)
            {
                GameplayScreen gameplayScreen = singleton.gameplayScreen;
                singleton.gameplayScreen = null;

                // end dungeon music
                AudioManager.PopMusic();

                // cancel session
                singleton = null;

                // exit screen
                if (gameplayScreen != null)
                    gameplayScreen.ExitScreen();
            }
        }

        public static void LoadSession(System.IO.Stream stream, ScreenManager screenManager, GameplayScreen gameplayScreen)
        {
            // check all not null
            if (stream == null)
                throw new ArgumentNullException("stream");

            if (screenManager == null)
                throw new ArgumentNullException("screenManager");

            if (gameplayScreen == null)
                throw new ArgumentNullException("gameplayScreen");


            // end any existing session
            EndSession();

            // load saved game
            singleton = new Session(screenManager, gameplayScreen);
            LoadSessionResult(stream);

            // set last session number
            Session.LastSessionNumber = singleton.saveSlot;
        }

        public static void LoadSessionResult(System.IO.Stream stream)
        {
            // load set to unsuccessful
            singleton.loadedSuccessfully = false;

            try
            {
                // get storage
                InfiniteCaveGame.GetIsolatedStorage();

                // load session
                LoadSessionResultInner(stream);
            }
            catch (Exception ex)
            {
                // report the error
                InfiniteCaveGame.SendErrorEvent("LoadSessionResult", ex);
            }
        }

        public static void LoadSessionResultInner(Stream stream)
        {
            string jsonStringRaw;
            using (StreamReader sr = new StreamReader(stream))
            {
                jsonStringRaw = sr.ReadToEnd();
            }

            // Deserialize into save game data and hash object
            JObject jsonObject = JObject.Parse(jsonStringRaw);
            JToken saveGameDataJson = jsonObject["SaveGameData"];
            string saveGameDataJsonStringRaw = saveGameDataJson.ToString(Newtonsoft.Json.Formatting.None);
            HashedSaveGameData hashedSaveGameData = JsonConvert.DeserializeObject<HashedSaveGameData>(jsonStringRaw);
            SaveGameData saveGameData = hashedSaveGameData.SaveGameData;

            // Calculate hash and validate
            byte[] raw = System.Text.Encoding.UTF8.GetBytes(saveGameDataJsonStringRaw);
            string hashCodeSecret = "SAVE_HASH_SECRET_PLACEHOLDER";
            byte[] secret = System.Text.Encoding.UTF8.GetBytes(hashCodeSecret);
            int saveGameDataLength = ((saveGameData.Version == "1.1.0") && (raw.Length > InfiniteCaveGame.HashBugLength)) ? InfiniteCaveGame.HashBugLength : raw.Length;
            byte[] saltedData = new byte[saveGameDataLength + secret.Length];
            System.Buffer.BlockCopy(raw, 0, saltedData, 0, saveGameDataLength);
            System.Buffer.BlockCopy(secret, 0, saltedData, saveGameDataLength, secret.Length);
            byte[] hashedData = new SHA256Managed().ComputeHash(saltedData);

            // Validate game file and set leaderboard state
            LeaderboardService.GameState gameState = LeaderboardService.GameState.LOAD_GAME;
            if (BitConverter.ToString(hashedData).Replace("-", string.Empty).ToLower() != hashedSaveGameData.Hash)
            {
                gameState = LeaderboardService.GameState.LOAD_GAME_UNMATCHED;
            }

            // set save settings
            singleton.saveSlot = saveGameData.SaveSlot;

            // generate hash codes for case dungeons
            singleton.dungeonSeed = saveGameData.DungeonSeed;
            singleton.deepestFloor = saveGameData.DeepestFloor;
            singleton.deepestLevel = saveGameData.DeepestLevel;
            singleton.deepestPortalFloor = saveGameData.DeepestPortalFloor;
            singleton.deepestPortalLevel = saveGameData.DeepestPortalLevel;
            singleton.equipmentSeed = saveGameData.EquipmentSeed;

            // generate hash codes for case dungeons
            singleton.elapsedSeconds = saveGameData.TotalSeconds;

            // get original guid
            if (saveGameData.OriginalGuid != System.Guid.Empty)
                singleton.originalGuid = saveGameData.OriginalGuid;
            else
                singleton.originalGuid = InfiniteCaveGame.PlayerGuid;

            // get quest entries
            singleton.removedMapChests = saveGameData.RemovedMapChests;

            // get modified map chests
            singleton.modifiedMapChests = saveGameData.ModifiedMapChests;

            // set map position and then move player
            ChangeMap(saveGameData.CurrentMapName, null);
            TileEngine.PartyLeaderPosition = ConvertToPlayerPosition(saveGameData.Version, saveGameData.PlayerPosition);
            TileEngine.UpdateLastInteraction();

            // get content
            ContentManager content = singleton.screenManager.Game.Content;

            // generate the party
            singleton.party = new Party(saveGameData.Version, saveGameData.PartySaveData, content);

            // load party equipment stats
            singleton.party.partyCalculator.RecalculateStats(false);

            // post to leaderboard
            Session.SubmitLeaderboardPost(gameState);

            // set loaded successfully
            singleton.loadedSuccessfully = true;
        }

        /// <summary>
        /// Saves the singleton session
        /// </summary>
        /// <param name="overwriteDescription">The description of the save to overwrite, or null for a new save</param>
        /// <param name="autoSave">Whether to write the autosave</param>
        public static void SaveSession(SaveGameDescription overwriteDescription, bool autoSave)
        {
            // loop through each screen and grab rewards from reward screen first
            foreach (GameScreen screen in ScreenManager.GetScreens())
            {
                if (screen is RewardsScreen)
                {
                    ((screen as RewardsScreen)).GiveRewards();
                }
            }

            singleton.SaveThisSession(overwriteDescription, autoSave);
        }

        private class SavedPlayerPosition
        {
            public Direction Direction { get; set; }
            public int TilePositionX { get; set; }
            public int TilePositionY { get; set; }
            public float TileOffsetX { get; set; }
            public float TileOffsetY { get; set; }
        }

        private static SavedPlayerPosition ConvertFromPlayerPosition(string version, PlayerPosition position)
        {
            return new SavedPlayerPosition()
            {
                Direction = position.Direction,
                TilePositionX = position.TilePosition.X,
                TilePositionY = position.TilePosition.Y,
                TileOffsetX = position.TileOffset.X,
                TileOffsetY = position.TileOffset.Y,
            };
        }

        private static PlayerPosition ConvertToPlayerPosition(string version, SavedPlayerPosition position)
        {
            return new PlayerPosition()
            {
                Direction = position.Direction,
                TilePosition = new Point(position.TilePositionX, position.TilePositionY),
                TileOffset = new Vector2(position.TileOffsetX, position.TileOffsetY),
            };
        }

        private class SaveGameData
        {
            public string Version { get; set; }
            public Guid PlayerGuid { get; set; }
            public Guid OriginalGuid { get; set; }
            public int SaveSlot { get; set; }
            public int DungeonSeed { get; set; }
            public int DeepestFloor { get; set; }
            public double DeepestLevel { get; set; }
            public int DeepestPortalFloor { get; set; }
            public double DeepestPortalLevel { get; set; }
            public int EquipmentSeed { get; set; }
            public int TotalSeconds { get; set; }
            public string CurrentMapName { get; set; }
            public SavedPlayerPosition PlayerPosition { get; set; }
            public List<MapLocation> RemovedMapChests { get; set; }
            public List<ModifiedChest> ModifiedMapChests { get; set; }
            public PartySaveData PartySaveData { get; set; }
        }

        private class HashedSaveGameData        
        {
            public SaveGameData SaveGameData { get; set; }
            public string Hash { get; set; }
        }

        public void SaveThisSession(SaveGameDescription overwriteDescription, bool autoSave)
        {
            IsolatedStorageFile isolatedStore = InfiniteCaveGame.GetIsolatedStorage();

            // check for filename design
            string saveGameName;
            string saveGameFilename;
            string descriptionFilename;
            SaveGameDescription saveGameDescription = null;

            // if autosave
            if (autoSave)
            {
                // set autosave and description for autosave
                saveGameFilename = "AutoSave.json";
                descriptionFilename = "AutoSaveDescription.json";
            }
            // create unique file names if not provided
            else if (overwriteDescription == null)
            {
                // keep trying until we get a unique filename
                int fileNumber = 0;
                do
                {
                    // up the file number
                    fileNumber++;

                    // create unique names
                    saveGameName = "SaveGame" + fileNumber.ToString();
                    saveGameFilename = saveGameName + ".json";
                    descriptionFilename = "SaveGameDescription" + fileNumber.ToString() + ".json";
                } while (isolatedStore.FileExists(saveGameFilename));
            }
            // use passed filenames
            else
            {
                // create unique names
                saveGameFilename = overwriteDescription.FileName;
                descriptionFilename = "SaveGameDescription" + Path.GetFileNameWithoutExtension(overwriteDescription.FileName).Substring(8) + ".json";
            }

            // create and open stream using isolated store
            using (IsolatedStorageFileStream isolatedStream = isolatedStore.CreateFile(saveGameFilename))
            {
                // save the inner session
                saveGameDescription = InnerSaveThisSession(isolatedStream, autoSave, Path.GetFileName(saveGameFilename));
            }

            // write to description file
            if (saveGameDescription != null)
            {
                // create and save json data
                using (IsolatedStorageFileStream isolatedStream = isolatedStore.OpenFile(descriptionFilename, FileMode.Create))
                {
                    using (StreamWriter streamWriter = new StreamWriter(isolatedStream))
                    {
                        JsonSerializer jsonSerializer = new JsonSerializer();
                        jsonSerializer.Serialize(streamWriter, saveGameDescription);
                    }
                }
            }
        }

        public SaveGameDescription InnerSaveThisSession(System.IO.Stream stream, bool autoSave, string filename)
        {
            // check for gameover screen
            bool gameOverScreen = false;
            foreach (GameScreen screen in ScreenManager.GetScreens())
            {
                if (screen is GameOverScreen)
                    gameOverScreen = true;
            }

            // currently fighting?
            int[][] currentStatus = new int[backupStatus == null ? 0 : backupStatus.Length][];
            ReadOnlyCollection<ContentEntry<Gear>> currentInventory = party.Inventory;
            bool fighting = (CombatEngine.IsActive || gameOverScreen) && backupStatus != null && party != null && _backupInventory != null;
            if (fighting)
            {
                // store current num combatants
                for (int i = 0; i < backupStatus.Length; i++)
                    currentStatus[i] = new int[backupStatus[i].Length];

                // backup current character stats
                for (int i = 0; i < backupStatus.Length; i++)
                {
                    for (int j = 0; j < backupStatus[i].Length; j++)
                    {
                        // backup current status
                        currentStatus[i][j] = party.Players[i].CurrentStatus.Current[j];

                        // set status to backup status
                        party.Players[i].CurrentStatus.Current[j] = backupStatus[i][j];
                    }
                }

                // back up inventory
                party.Inventory = _backupInventory.AsReadOnly();
            }

            // calcualte elapsed seconds
            int totalSeconds = elapsedSeconds + (int)(DateTime.Now - startTime).TotalSeconds;

            // save all data
            bool success = false;
            try
            {
                // create and open stream using isolated store
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    // convert if current game is autosave
                    SavedPlayerPosition convertedPosition = ConvertFromPlayerPosition(InfiniteCaveGame.Version, autoSave ? TileEngine.LastInteractionPosition : TileEngine.PartyLeaderPosition);

                    // make unhashed data
                    SaveGameData saveGameData = new SaveGameData()
                    {
                        Version = InfiniteCaveGame.Version,
                        PlayerGuid = InfiniteCaveGame.PlayerGuid,
                        OriginalGuid = originalGuid,
                        SaveSlot = saveSlot,
                        DungeonSeed = dungeonSeed,
                        DeepestFloor = deepestFloor,
                        DeepestLevel = deepestLevel,
                        DeepestPortalFloor = deepestPortalFloor,
                        DeepestPortalLevel = deepestPortalLevel,
                        EquipmentSeed = equipmentSeed,
                        TotalSeconds = totalSeconds,
                        CurrentMapName = TileEngine.Map.AssetName,
                        PlayerPosition = convertedPosition,
                        RemovedMapChests = removedMapChests,
                        ModifiedMapChests = modifiedMapChests,
                        PartySaveData = new PartySaveData(InfiniteCaveGame.Version, party)
                    };

                    // Serialize data to json
                    JsonSerializer serializer = new JsonSerializer();
                    byte[] saveGameDataJsonRaw;
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (StreamWriter sw = new StreamWriter(memoryStream))
                        {
                            serializer.Serialize(sw, saveGameData);
                        }

                        saveGameDataJsonRaw = memoryStream.ToArray();
                    }

                    // Calculate hash and validate
                    string hashCodeSecret = "SAVE_HASH_SECRET_PLACEHOLDER";
                    byte[] secret = System.Text.Encoding.UTF8.GetBytes(hashCodeSecret);
                    byte[] saltedData = new byte[saveGameDataJsonRaw.Length + secret.Length];
                    System.Buffer.BlockCopy(saveGameDataJsonRaw, 0, saltedData, 0, saveGameDataJsonRaw.Length);
                    System.Buffer.BlockCopy(secret, 0, saltedData, saveGameDataJsonRaw.Length, secret.Length);
                    byte[] hashedData = new SHA256Managed().ComputeHash(saltedData);

                    // Serialize formal data to json to server
                    HashedSaveGameData hashedSaveGameData = new HashedSaveGameData()
                    {
                        SaveGameData = saveGameData,
                        Hash = BitConverter.ToString(hashedData).Replace("-", string.Empty).ToLower()
                    };
                    serializer.Serialize(writer, hashedSaveGameData);
                    success = true;
                }
            }
            catch (Exception ex)
            {
                // fail if we have an exception
                InfiniteCaveGame.SendErrorEvent("SaveThisSession", ex);
                success = false;
            }

            // restore current if necessary
            if (fighting)
            {
                // restore current character stats
                for (int i = 0; i < backupStatus.Length; i++)
                {
                    for (int j = 0; j < backupStatus[i].Length; j++)
                    {
                        // set status to backup status
                        party.Players[i].CurrentStatus.Current[j] = currentStatus[i][j];
                    }
                }

                // restore inventory
                party.Inventory = currentInventory;
            }

            // if successfull, create and save description file
            if (success == true)
            {
                // prepare description item
                SaveGameDescription saveGameDescription = new SaveGameDescription();
                saveGameDescription.FileName = filename;
                int maxLevel = 0;
                foreach (Player player in party.Players)
                {
                    if (player.CharacterLevel > maxLevel)
                    {
                        maxLevel = player.CharacterLevel;
                        saveGameDescription.MaxCharacterDescription = player.Name + " LVL. " + player.CharacterLevel;
                    }
                }
                saveGameDescription.LowestFloorLevelString = "Floor " + deepestFloor;
                saveGameDescription.LowestFloorLevelInt = deepestFloor;
                saveGameDescription.ElapsedTime = new TimeSpan(0, 0, totalSeconds).ToString();

                return saveGameDescription;
            }

            return null;
        }

        private class MapLocation
        {
            public string MapName { get; set; }
            public int TilePositionX { get; set; }
            public int TilePositionY { get; set; }
        }

        private class ModifiedChest
        {
            public MapLocation Location { get; set; }

            public List<int> ItemCounts { get; set; }

            public int Gold { get; set; }
        }

        /// <summary>
        /// Deletes a save game
        /// </summary>
        /// <param name="saveGameDescription"></param>
        public static void DeleteSaveGame(SaveGameDescription saveGameDescription)
        {
            if (saveGameDescription == null)
                throw new ArgumentNullException("saveGameDescription");

            // create and open stream using isolated store
            IsolatedStorageFile isolatedStore = InfiniteCaveGame.GetIsolatedStorage();

            // delete last files
            isolatedStore.DeleteFile(saveGameDescription.FileName);
            isolatedStore.DeleteFile("SaveGameDescription" + Path.GetFileNameWithoutExtension(saveGameDescription.FileName).Substring(8) + ".json");

            // refresh descriptions
            Session.RefreshSaveGameDescriptions();
        }

        /// <summary>
        /// Gets the maximum number of save game descriptions in the list
        /// </summary>
        public const int MaximumSaveGameDescriptions = 5;

        /// <summary>
        /// Gets a list of all currently available save games
        /// </summary>
        public static List<SaveGameDescription> SaveGameDescriptions
        {
            get
            {
                return Session.saveGameDescriptions;
            }
        }

        private static List<SaveGameDescription> saveGameDescriptions = null;

        /// <summary>
        /// Refreshes the list of save game descriptions
        /// </summary>
        public static void RefreshSaveGameDescriptions()
        {
            // set to null in case of throw
            saveGameDescriptions = null;

            // create list
            saveGameDescriptions = new List<SaveGameDescription>();

            // load data
            IsolatedStorageFile isolatedStore = InfiniteCaveGame.GetIsolatedStorage();

            // find all files in current
            foreach (String filename in isolatedStore.GetFileNames())
            {
                // check for description file
                if (filename.Contains("SaveGameDescription"))
                {
                    // check if list has max number in it
                    if (Session.saveGameDescriptions.Count >= MaximumSaveGameDescriptions)
                        break;

                    try
                    {
                        // attempt to load description file
                        IsolatedStorageFileStream descriptionStream = isolatedStore.OpenFile(filename, FileMode.Open);
                        using (StreamReader reader = new StreamReader(descriptionStream))
                        {
                            // load the file as a description
                            JsonSerializer jsonReader = new JsonSerializer();
                            SaveGameDescription description = jsonReader.Deserialize(reader, typeof(SaveGameDescription)) as SaveGameDescription;
                            if (description != null)
                                Session.saveGameDescriptions.Add(description);
                        }
                    }
                    catch (Exception ex)
                    {
                        // bad description
                        InfiniteCaveGame.SendErrorEvent("RefreshSaveGameDescriptions", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Gets an autosave game if it exists; or returns null otherwise
        /// </summary>
        public static SaveGameDescription AutoSave
        {
            get
            {
                // attempt to find autosave in game
                IsolatedStorageFile isolatedStore = InfiniteCaveGame.GetIsolatedStorage();

                // find autosave-empty file in current
                foreach (String filename in isolatedStore.GetFileNames())
                {
                    // check for description file
                    try
                    {
                        if (filename.Contains("AutoSaveDescription"))
                        {
                            // attempt to load description file
                            using (IsolatedStorageFileStream descriptionStream = isolatedStore.OpenFile(filename, FileMode.Open))
                            {
                                using (StreamReader reader = new StreamReader(descriptionStream))
                                {
                                    // load the file as a description
                                    JsonSerializer jsonReader = new JsonSerializer();
                                    return (jsonReader.Deserialize(reader, typeof(SaveGameDescription)) as SaveGameDescription);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // bad description
                        InfiniteCaveGame.SendErrorEvent("AutoSave::get", ex);
                    }
                }

                // return not found
                return (null);
            }
        }

        /// <summary>
        /// Gets the deepest floor of any description saved
        /// </summary>
        public static int DeepestFloor
        {
            get
            {
                // attempt to find autosave in game
                IsolatedStorageFile isolatedStore = InfiniteCaveGame.GetIsolatedStorage();
                string[] filenames = isolatedStore.GetFileNames();

                // find autosave-empty file in current
                int deepestFloor = 0;
                int currentDeepestFloor = 0;
                foreach (String filename in filenames)
                {
                    // check file is auto-save
                    try
                    {
                        if (filename.Contains("AutoSaveDescription"))
                        {
                            // attempt to load description file
                            using (IsolatedStorageFileStream descriptionStream = isolatedStore.OpenFile(filename, FileMode.Open))
                            {
                                using (StreamReader reader = new StreamReader(descriptionStream))
                                {
                                    // load the file as a description
                                    JsonSerializer jsonReader = new JsonSerializer();
                                    SaveGameDescription description = jsonReader.Deserialize(reader, typeof(SaveGameDescription)) as SaveGameDescription;
                                    currentDeepestFloor = description.LowestFloorLevelInt;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // bad description
                        InfiniteCaveGame.SendErrorEvent("DeepestFloor::get::Autosave", ex);
                    }

                    // check for normal save
                    try
                    {
                        // check for description file
                        if (filename.Contains("SaveGameDescription"))
                        {
                            // attempt to load description file
                            using (IsolatedStorageFileStream descriptionStream = isolatedStore.OpenFile(filename, FileMode.Open))
                            {
                                using (StreamReader reader = new StreamReader(descriptionStream))
                                {
                                    // load the file as a description
                                    JsonSerializer jsonReader = new JsonSerializer();
                                    SaveGameDescription description = jsonReader.Deserialize(reader, typeof(SaveGameDescription)) as SaveGameDescription;
                                    currentDeepestFloor = description.LowestFloorLevelInt;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // bad description
                        InfiniteCaveGame.SendErrorEvent("DeepestFloor::get::Individual", ex);
                    }

                    // set if deeper
                    if (currentDeepestFloor >= deepestFloor)
                        deepestFloor = currentDeepestFloor;
                }

                // return depths
                return deepestFloor;
            }
        }

        // the number of the last session saved
        public static int LastSessionNumber = -1;

        /// <summary>
        /// Gets the master random generator for major features
        /// </summary>
        static Random random = new Random();
        public static Random Random
        {
            get
            {
                // return the master random
                return (random);
            }
        }


        /// <summary>
        /// Submits a post to the leaderboard
        /// </summary>
        public static void SubmitLeaderboardPost(LeaderboardService.GameState state)
        {
            // create leaderboard post
            LeaderboardService.LeaderboardPost post = new LeaderboardService.LeaderboardPost();
            post.GameState = (int)state;

            // calculate max level of players
            int level = 1;
            if (singleton != null)
            {
                post.DeepestFloor = singleton.deepestFloor;
                post.TotalSeconds = singleton.elapsedSeconds + (int)(DateTime.Now - singleton.startTime).TotalSeconds;
                foreach (Player player in singleton.party.Players)
                {
                    if (player.CharacterLevel > level)
                        level = player.CharacterLevel;
                }
                post.HighestLevel = level;
            }
            else
            {
                post.DeepestFloor = 1;
                post.TotalSeconds = 0;
                post.HighestLevel = 1;
            }
            post.Guid = InfiniteCaveGame.PlayerGuid.ToString();
            post.OriginalGuid = singleton.originalGuid.ToString();
            post.Paid = !InfiniteCaveGame.IsTrialMode;
            post.Version = InfiniteCaveGame.Version;
            post.OriginalName = InfiniteCaveGame.OriginalLeaderboardName;
            post.Name = InfiniteCaveGame.LeaderboardName;
            post.OS = InfiniteCaveGame.OS;

            // submit leaderboard data
            LeaderboardService.SubmitData(post, InfiniteCaveGame.Version);
        }
    }
}
