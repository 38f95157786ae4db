using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// The player's party: its players, their combatants, the shared inventory, gold and kill counts.
    /// </summary>
    public class Party
    {
        /// <summary>
        /// The players, leader first.
        /// </summary>
        public List<Player> Players { get; set; } = new List<Player>();

        /// <summary>
        /// One combatant per player, in the same order as Players.
        /// </summary>
        public List<Combatant> Combatants { get; set; } = new List<Combatant>();

        /// <summary>
        /// The inventory's entries; Inventory hands out a read-only view of them.
        /// </summary>
        private List<ContentEntry<Gear>> inventory = new List<ContentEntry<Gear>>();

        /// <summary>
        /// The gear the party carries, one entry per distinct gear (equal AssetName) with its
        /// count. Setting it replaces the entries with those of the given collection.
        /// </summary>
        public ReadOnlyCollection<ContentEntry<Gear>> Inventory
        {
            get { return inventory.AsReadOnly(); }
            set { inventory = value == null ? new List<ContentEntry<Gear>>() : new List<ContentEntry<Gear>>(value); }
        }

        /// <summary>
        /// The party's gold.
        /// </summary>
        public int PartyGold { get; set; }

        /// <summary>
        /// Monsters killed during the current quest, by monster asset name.
        /// </summary>
        public Dictionary<string, int> MonsterKills { get; set; } = new Dictionary<string, int>();

        /// <summary>
        /// The calculator of the party's stats outside combat, over Combatants.
        /// </summary>
        public StatCalculator partyCalculator;

        /// <summary>
        /// Creates a new party from the players a new game starts with: each one a fresh copy of
        /// "Characters\Players\" + name at level 1, with its own skill seed, its skills and its
        /// status (full HP and MP).
        /// </summary>
        public Party(GameStartDescription gameStartDescription, ContentManager contentManager, int seed)
        {
            Random random = new Random(seed);
            foreach (string name in gameStartDescription.PlayerContentNames)
            {
                Player player = LoadPlayer(contentManager, name);
                player.CharacterLevel = 1;
                player.Experience = 0;
                player.SkillSeed = random.Next();
                player.LoadSkills(true);
                player.CalculateBaseStatistics();
                Players.Add(player);
            }
            CreateCombatants();
            partyCalculator.RecalculateStats(false);
            // The calculation made each player's status; outside combat the combatant shares it.
            for (int i = 0; i < Players.Count; i++)
            {
                Combatants[i].CurrentStatus = Players[i].CurrentStatus;
            }
        }

        /// <summary>
        /// Rebuilds a saved party: its players (level, experience, levels, skills, equipment, pins
        /// and status), its inventory and its gold.
        /// </summary>
        public Party(string version, PartySaveData partySaveData, ContentManager contentManager)
        {
            foreach (PlayerSaveData playerSaveData in partySaveData.Players)
            {
                Player player = LoadPlayer(contentManager, playerSaveData.AssetName);
                player.AssetName = playerSaveData.AssetName;
                player.CharacterLevel = playerSaveData.CharacterLevel;
                player.Experience = playerSaveData.Experience;
                player.SkillSeed = playerSaveData.SkillSeed;
                player.LevelingOrder.Levels = new List<int>(playerSaveData.LevelingOrder ?? new List<int>());
                player.LoadSkills(true);
                player.CalculateBaseStatistics();
                foreach (string assetName in playerSaveData.EquipmentAssetNames ?? new List<string>())
                {
                    player.Equip(GearGenerator.GenerateGear(assetName));
                }
                player.PinnedSkills = new List<string>(playerSaveData.PinnedSkills ?? new List<string>());
                if (playerSaveData.CurrentStatus != null)
                {
                    // The maxima are filled in by the next stat recalculation.
                    player.CurrentStatus = new CurrentStatus() { Current = playerSaveData.CurrentStatus.ToArray() };
                    player.IsDeadOrDying = player.CurrentStatus["CHP"] <= 0;
                }
                Players.Add(player);
            }
            foreach (GearSaveData gearSaveData in partySaveData.Inventory ?? new List<GearSaveData>())
            {
                AddToInventory(GearGenerator.GenerateGear(gearSaveData.AssetName), gearSaveData.Count);
            }
            PartyGold = partySaveData.Gold;
            CreateCombatants();
        }

        /// <summary>
        /// A fresh copy of a player asset, named "Warrior" or "Characters\Players\Warrior"; its
        /// AssetName is the short name when the asset gives none.
        /// </summary>
        private static Player LoadPlayer(ContentManager contentManager, string name)
        {
            string assetName = name.StartsWith("Characters") ? name : "Characters\\Players\\" + name;
            Player player = contentManager.Load<Player>(assetName).Clone();
            if (string.IsNullOrEmpty(player.AssetName))
            {
                player.AssetName = name;
            }
            return player;
        }

        /// <summary>
        /// Makes one combatant per player, in order, and the out-of-combat calculator over them.
        /// Outside combat a combatant shares its player's status.
        /// </summary>
        private void CreateCombatants()
        {
            partyCalculator = new StatCalculator();
            foreach (Player player in Players)
            {
                Combatant combatant = new CombatantPlayer(player);
                if (player.CurrentStatus != null)
                {
                    combatant.CurrentStatus = player.CurrentStatus;
                }
                Combatants.Add(combatant);
                partyCalculator.AddCombatant(combatant);
            }
            partyCalculator.ResetDeltas();
        }

        /// <summary>
        /// Adds a recruited player (e.g. a map NPC's content, which is shared and left unchanged):
        /// a fresh copy at level 1 with its own skill seed, skills and full status, and its
        /// combatant. Returns the copy.
        /// </summary>
        public Player AddPlayer(Player template, int seed)
        {
            Player player = template.Clone();
            if (string.IsNullOrEmpty(player.AssetName))
            {
                player.AssetName = player.Name;
            }
            player.CharacterLevel = 1;
            player.Experience = 0;
            player.SkillSeed = new Random(seed).Next();
            player.LoadSkills(true);
            player.CalculateBaseStatistics();
            Players.Add(player);
            Combatant combatant = new CombatantPlayer(player);
            Combatants.Add(combatant);
            partyCalculator.AddCombatant(combatant);
            partyCalculator.ResetDeltas();
            partyCalculator.ClearSkillEffects();
            partyCalculator.RecalculateStats(false);
            combatant.CurrentStatus = player.CurrentStatus;
            return player;
        }

        /// <summary>
        /// Adds a kill of the monster to MonsterKills, under its AssetName.
        /// </summary>
        public void AddMonsterKill(Monster monster)
        {
            int kills;
            MonsterKills.TryGetValue(monster.AssetName, out kills);
            MonsterKills[monster.AssetName] = kills + 1;
        }

        /// <summary>
        /// Adds count copies of the gear to the inventory: to the entry of equal gear when there is
        /// one, else as a new entry. Null gear or a count below 1 adds nothing.
        /// </summary>
        public void AddToInventory(Gear gear, int count)
        {
            if (gear == null || count < 1)
            {
                return;
            }
            ContentEntry<Gear> entry = inventory.Find(item => gear.Equals(item.Content));
            if (entry != null)
            {
                entry.Count += count;
                return;
            }
            inventory.Add(new ContentEntry<Gear>() { Content = gear, ContentName = gear.AssetName, Count = count });
        }

        /// <summary>
        /// Removes count copies of the gear (equal gear counts) from the inventory; an entry that
        /// runs out is removed.
        /// </summary>
        public void RemoveFromInventory(Gear gear, int count)
        {
            if (gear == null)
            {
                return;
            }
            ContentEntry<Gear> entry = inventory.Find(item => gear.Equals(item.Content));
            if (entry == null)
            {
                return;
            }
            entry.Count -= count;
            if (entry.Count <= 0)
            {
                inventory.Remove(entry);
            }
        }

        /// <summary>
        /// Whether the combatant can use the skill. In combat this is CombatEngine.IsSkillUsable.
        /// Outside combat the skill must be UsableOutsideCombat with a main active whose every
        /// Prerequisite is non-zero for the combatant and whose Cost is at most its CMP (magic
        /// users) or CEN.
        /// </summary>
        public bool IsSkillUsable(Combatant combatant, Skill skill)
        {
            if (CombatEngine.IsActive)
            {
                return CombatEngine.IsSkillUsable(combatant, skill);
            }
            if (!skill.UsableOutsideCombat || skill.MainActive == -1)
            {
                return false;
            }
            // The calculator reads the combatant's status; outside combat that is the player's own.
            if (combatant.Character.CurrentStatus != null)
            {
                combatant.CurrentStatus = combatant.Character.CurrentStatus;
            }
            partyCalculator.CurrentCombatant = combatant;
            ActiveSkill active = skill.GetMainActive();
            foreach (string prerequisite in active.Prerequisite)
            {
                if (Calculator.EvaluateExpression(prerequisite, partyCalculator) == 0)
                {
                    return false;
                }
            }
            if (!string.IsNullOrEmpty(active.Cost))
            {
                int cost = (int)Calculator.EvaluateExpression(active.Cost, partyCalculator);
                string resource = combatant.Character.CharacterClass != null && combatant.Character.CharacterClass.MagicUser ? "CMP" : "CEN";
                if (cost > combatant.CurrentStatus[resource])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
