/*
 * Turns a live party into plain snapshot objects for saving. The party constructor maps each
 * player to a PlayerSaveData and each inventory entry to a GearSaveData, and copies the gold. The
 * parameterless constructors let a deserializer create empty instances and then fill the public
 * properties.
 */
using System;
using System.Collections.Generic;
using InfiniteCave.GameData;
using Newtonsoft.Json;
using System.Linq;

namespace InfiniteCave
{
	public class PartySaveData
	{
		public List<PlayerSaveData> Players { get; set; }

		public List<GearSaveData> Inventory { get; set; }

		public int Gold;

		public PartySaveData()
		{
        }

		public PartySaveData(string version, Party party) : this()
		{
			// A null party throws before any list or gold is set.
			if (party == null) throw new ArgumentNullException(nameof(party));

			Players = party.Players.Select(player => new PlayerSaveData(player)).ToList();

			Inventory = party.Inventory.Select(gearEntry => new GearSaveData(gearEntry)).ToList();

			Gold = party.PartyGold;
		}
	}

	public class PlayerSaveData
	{
		public string AssetName { get; set; }

		public int CharacterLevel { get; set; }

		public int Experience { get; set; }

		public List<string> EquipmentAssetNames { get; set; }

		public List<string> PinnedSkills { get; set; }

		public List<int> CurrentStatus { get; set; }

		public int SkillSeed { get; set; }

		public List<int> LevelingOrder { get; set; }

		public PlayerSaveData()
		{
		}

		public PlayerSaveData(Player player) : this()
		{
			if (player == null) throw new ArgumentNullException(nameof(player));

			AssetName = player.AssetName;
			CharacterLevel = player.CharacterLevel;
			Experience = player.Experience;
			// Equipment is stored by asset name only, one entry per equipped item in the same
			// order.
			EquipmentAssetNames = player.EquippedEquipment.Select(equipment => equipment.AssetName).ToList();
			// ToList takes a separate copy of the current status values at save time.
			CurrentStatus = player.CurrentStatus.Current.ToList();
			SkillSeed = player.SkillSeed;
			LevelingOrder = player.LevelingOrder.Levels;
			PinnedSkills = player.PinnedSkills;
		}
	}
}
