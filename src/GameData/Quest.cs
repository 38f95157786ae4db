using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// One quest of a quest line: its requirements, its chests and fixed combats, and its rewards.
    /// </summary>
    public class Quest
    {
        /// <summary>
        /// The stages a quest goes through.
        /// </summary>
        public enum QuestStage
        {
            Beginning,
            Active,
            DestinationMap,
            Rewardable
        }

        /// <summary>
        /// The current stage of the quest.
        /// </summary>
        [ContentSerializerIgnore]
        public QuestStage Stage { get; set; }

        /// <summary>
        /// The fixed combats the quest places on maps.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<WorldEntry<FixedCombat>> FixedCombatEntries { get; set; } = new List<WorldEntry<FixedCombat>>();

        /// <summary>
        /// The chests the quest places on maps.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<WorldEntry<Chest>> ChestEntries { get; set; } = new List<WorldEntry<Chest>>();

        /// <summary>
        /// The monsters to kill.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<QuestRequirement<Monster>> MonsterRequirements { get; set; } = new List<QuestRequirement<Monster>>();

        /// <summary>
        /// The gear to bring.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<QuestRequirement<Gear>> GearRequirements { get; set; } = new List<QuestRequirement<Gear>>();

        /// <summary>
        /// Whether every requirement's CompletedCount has reached its Count.
        /// </summary>
        public bool AreRequirementsMet
        {
            get
            {
                return MonsterRequirements.TrueForAll(requirement => requirement.CompletedCount >= requirement.Count) &&
                    GearRequirements.TrueForAll(requirement => requirement.CompletedCount >= requirement.Count);
            }
        }

        /// <summary>
        /// The map to reach once the requirements are met; empty means reward at once.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string DestinationMapContentName { get; set; }

        /// <summary>
        /// The message shown when the quest is completed.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string CompletionMessage { get; set; }

        /// <summary>
        /// The experience rewarded.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public int ExperienceReward { get; set; }

        /// <summary>
        /// The gold rewarded.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public int GoldReward { get; set; }

        /// <summary>
        /// The gear rewarded.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<Gear> GearRewards { get; set; } = new List<Gear>();

        /// <summary>
        /// A copy whose stage, entries, chests and requirement progress change without touching
        /// this quest (the loaded asset).
        /// </summary>
        public Quest Clone()
        {
            Quest copy = (Quest)MemberwiseClone();
            copy.FixedCombatEntries = FixedCombatEntries.Select(entry => (WorldEntry<FixedCombat>)entry.Clone()).ToList();
            copy.ChestEntries = ChestEntries.Select(entry =>
            {
                WorldEntry<Chest> chestEntry = (WorldEntry<Chest>)entry.Clone();
                chestEntry.Content = chestEntry.Content == null ? null : chestEntry.Content.Clone();
                return chestEntry;
            }).ToList();
            copy.MonsterRequirements = MonsterRequirements.Select(requirement => (QuestRequirement<Monster>)requirement.Clone()).ToList();
            copy.GearRequirements = GearRequirements.Select(requirement => (QuestRequirement<Gear>)requirement.Clone()).ToList();
            copy.GearRewards = new List<Gear>(GearRewards);
            return copy;
        }
    }
}
