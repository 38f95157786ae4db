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
        /// The gear the party carries.
        /// </summary>
        public ReadOnlyCollection<ContentEntry<Gear>> Inventory { get; set; }

        /// <summary>
        /// The party's gold.
        /// </summary>
        public int PartyGold { get; set; }

        /// <summary>
        /// Monsters killed during the current quest, by monster asset name.
        /// </summary>
        public Dictionary<string, int> MonsterKills { get; set; } = new Dictionary<string, int>();

        /// <summary>
        /// The calculator of the party's stats outside combat.
        /// </summary>
        public StatCalculator partyCalculator;

        /// <summary>
        /// Creates a new party from the players a new game starts with.
        /// </summary>
        public Party(GameStartDescription gameStartDescription, ContentManager contentManager, int seed)
        {
            throw new NotImplementedException("[data]");
        }

        /// <summary>
        /// Rebuilds a saved party.
        /// </summary>
        public Party(string version, PartySaveData partySaveData, ContentManager contentManager)
        {
            throw new NotImplementedException("[data]");
        }

        /// <summary>
        /// Adds a kill of the monster to MonsterKills.
        /// </summary>
        public void AddMonsterKill(Monster monster)
        {
            throw new NotImplementedException("[data]");
        }

        /// <summary>
        /// Adds count copies of the gear to the inventory.
        /// </summary>
        public void AddToInventory(Gear gear, int count)
        {
            throw new NotImplementedException("[data]");
        }

        /// <summary>
        /// Removes count copies of the gear from the inventory.
        /// </summary>
        public void RemoveFromInventory(Gear gear, int count)
        {
            throw new NotImplementedException("[data]");
        }

        /// <summary>
        /// Whether the combatant can use the skill outside combat.
        /// </summary>
        public bool IsSkillUsable(Combatant combatant, Skill skill)
        {
            throw new NotImplementedException("[data]");
        }
    }
}
