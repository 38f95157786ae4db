/*
 * Builds gear (weapons, armor or items) from a GearSpace template loaded through the static
 * ContentManager, which must be assigned before any overload runs. The string overloads parse or
 * default the level, seed and power and funnel into the GearSpace overload. That overload picks a
 * base type, reseeds a Random, and takes every later choice from it in a fixed order. Each piece
 * of generated gear gets an AssetName in the same backslash form, so passing it back in rebuilds
 * the same gear. Benefit lists and base skills are loaded lazily and cached on the shared
 * GearSpace objects.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using InfiniteCave.GameData;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave
{
	public class GearGenerator
	{
		public static ContentManager ContentManager;

		public static Gear GenerateGear(string assetName)
		{
			// The first three segments form the gear space path. For example
			// "GearSpaces\EquipmentSpaces\Sword\5\3\2" gives level 5, seed 3 and power 2. Item
			// asset names carry only five segments, so power falls back to 0.
			string[] split_up = assetName.Split('\\');
			if (split_up.Length == 6)
				return GenerateGear(split_up[0] + "\\" + split_up[1] + "\\" + split_up[2], int.Parse(split_up[3]), int.Parse(split_up[4]), int.Parse(split_up[5]));
			else
				return GenerateGear(split_up[0] + "\\" + split_up[1] + "\\" + split_up[2], int.Parse(split_up[3]), int.Parse(split_up[4]));
		}

		public static Gear GenerateGear(string assetName, int level)
		{
			return GenerateGear(assetName, level, 0);
		}

		public static Gear GenerateGear(string gearSpaceName, int level, int seed)
		{
			return GenerateGear(gearSpaceName, level, seed, 0);
		}

		public static Gear GenerateGear(string gearSpaceName, int level, int seed, int power)
		{
			return GenerateGear(ContentManager.Load<GearSpace>(gearSpaceName), level, seed, power);
		}

		public static Gear GenerateGear(
			GearSpace gearSpace,
			int level,
			int seed,
			int power,
			List<Benefit> addedBenefits = null,
			List<int> benefitLevel = null)
		{
			// Clamps the level to at least 1 and the power to at least 0.
			if (level < 1)
				level = 1;
			if (power < 0)
				power = 0;

			Random r;
			int basicPick;
			// With power 0, a seed inside the BaseTypes range is used directly as the base index.
			// Otherwise it drives a weighted pick, and seed is overwritten with the picked index
			// so the AssetName records the index. The later Random mixes the name hash, level and
			// session equipment seed, multiplied by seed+1.
			if (power == 0)
			{
				if (seed >= 0 && seed < gearSpace.BaseTypes.Count)
				{
					basicPick = seed;
				}
				else
				{
					r = new Random(seed);
					basicPick = seed = GeneratorHelper.WeightedPick(gearSpace.BaseWeights, r);
				}
				// Falls back to 0 when no Session exists.
				int addedSeed = Session.singleton != null ? Session.singleton.equipmentSeed : 0;
				r = new Random(((gearSpace.Name.GetHashCode() + level + addedSeed) * (seed + 1)));
			}
			else
			{
				// With power above 0, one Random seeded by seed makes the base pick and every
				// later choice.
				r = new Random(seed);
				basicPick = GeneratorHelper.WeightedPick(gearSpace.BaseWeights, r);
			}

			Gear g;
			if (gearSpace is EquipmentSpace)
			{
				if (gearSpace is WeaponSpace)
				{
					g = GenerateWeapon((WeaponSpace)gearSpace, level);
				}
				else if (gearSpace is ArmorSpace)
				{
					g = GenerateArmor((ArmorSpace)gearSpace, level);
				}
				else
					throw new Exception("Unknown equipment");

				// Four trailing parts (path, level, seed, power) match the six-segment branch of
				// the string overload.
				g.AssetName = String.Format("{0}\\{1}\\{2}\\{3}", GetFullPath(gearSpace), level, seed, power);
				GenerateEquipment(GetFullPath(gearSpace), (Equipment)g, (EquipmentSpace)gearSpace, level, power, r, addedBenefits, benefitLevel);
			}
			else if (gearSpace is ItemSpace)
			{
				g = new Item();
				g.AssetName = String.Format("{0}\\{1}\\{2}", GetFullPath(gearSpace), level, seed);
				g.GoldValue = gearSpace.BaseValue + gearSpace.ValuePerLevel * level;
				// Level 3 appends " +2"; level 1 appends nothing.
				g.Name = gearSpace.BaseTypes[basicPick].BaseNames[GeneratorHelper.WeightedPick(gearSpace.BaseTypes[basicPick].NameWeights, r)] + (level > 1 ? " +" + (level - 1) : "");
			}
			else
				throw new Exception("Unknown gear");

			// Caches the loaded base skill on the shared base type. The path swaps the last
			// segment for BaseSpaces, so "GearSpaces\ItemSpaces\X" looks under
			// "GearSpaces\ItemSpaces\BaseSpaces\".
			if (gearSpace.BaseTypes[basicPick].BaseSkill == null)
			{
				gearSpace.BaseTypes[basicPick].BaseSkill = ContentManager.Load<SkillSpace>(GetFullPath(gearSpace).Substring(0, GetFullPath(gearSpace).LastIndexOf("\\")) + "\\BaseSpaces\\" + gearSpace.BaseTypes[basicPick].BaseSkillName);
			}

			// Every draw from r here and below happens in a fixed order, so reordering steps
			// changes what an existing AssetName regenerates.
			g.AddSkill(SkillGenerator.GenerateItemSkill(gearSpace.BaseTypes[basicPick].BaseSkill, r.Next(), level - 1), true);
			g.IconTextureName = IconPick(gearSpace.BaseTypes[basicPick].IconCombinations, r);
			g.IconTexture = ContentManager.Load<Texture2D>("Textures\\Gear\\" + g.IconTextureName);
			// Equipment names hold a "$type" placeholder written by GenerateEquipment, and it is
			// replaced by a weighted base name. Gear with no name gets the base name alone.
			if (g.Name != null)
				g.Name = g.Name.Replace("$type", gearSpace.BaseTypes[basicPick].BaseNames[GeneratorHelper.WeightedPick(gearSpace.BaseTypes[basicPick].NameWeights, r)]);
			else
				g.Name = gearSpace.BaseTypes[basicPick].BaseNames[GeneratorHelper.WeightedPick(gearSpace.BaseTypes[basicPick].NameWeights, r)];
			g.IsDroppable = true;
			g.MinimumCharacterLevel = level;
			g.SupportedClasses = gearSpace.SupportedClasses;
			// A value of -1 means there is no main active or passive skill. The active skill's
			// description wins when both exist.
			if (g.ItemSkill.MainActive != -1)
				g.Description = g.ItemSkill.GetMainActive().Description;
			else if (g.ItemSkill.MainPassive != -1)
				g.Description = g.ItemSkill.GetMainPassive().Description;
			return g;
		}

		public static Weapon GenerateWeapon(WeaponSpace weaponSpace, int level)
		{
			return new Weapon()
			{
				SwingCueName = weaponSpace.SwingCueName,
				HitCueName = weaponSpace.HitCueName,
				BlockCueName = weaponSpace.BlockCueName
			};
		}

		public static Armor GenerateArmor(ArmorSpace armorSpace, int level)
		{
			return new Armor()
			{
				Slot = armorSpace.ArmorSlot
			};
		}

		private static string GetFullPath(GearSpace gearSpace)
		{
			if (gearSpace is ItemSpace)
				return "GearSpaces\\ItemSpaces\\" + gearSpace.Name;
			else if (gearSpace is EquipmentSpace)
				return "GearSpaces\\EquipmentSpaces\\" + gearSpace.Name;
			else
				return "GearSpaces\\" + gearSpace.Name;
		}

		/// <summary>
		/// Takes one random piece from each inner list and joins them in order, so
		/// [["a","b"],["1","2"]] can give "a2".
		/// </summary>
		private static string IconPick(List<List<string>> stringCombos, Random r)
		{
			string[] ret = new string[stringCombos.Count];
			for (int i = 0; i < ret.Length; i++)
				ret[i] = stringCombos[i][r.Next(stringCombos[i].Count)];
			return String.Concat(ret);
		}

		private static void GenerateEquipment(
			string gearSpaceName,
			Equipment e,
			EquipmentSpace equipmentSpace,
			int level,
			int power,
			Random r,
			List<Benefit> addedBenefits = null,
			List<int> benefitLevel = null)
		{
			// Power scales the price exponentially and linearly, and power 0 adds nothing beyond
			// base plus per-level value.
			e.GoldValue = (int)(Math.Pow(Balance.PER_POWER_EXP, power) * power * (Balance.POWER_BASE + Balance.POWER_LEVEL * level)) + equipmentSpace.BaseValue + equipmentSpace.ValuePerLevel * level;
			// Benefits are loaded once per space from BenefitNames. BenefitWeights is read with
			// the same index.
			if (equipmentSpace.Benefits == null)
			{
				equipmentSpace.Benefits = new List<Benefit>();
				foreach (string benefit in equipmentSpace.BenefitNames)
					equipmentSpace.Benefits.Add(ContentManager.Load<Benefit>("GearSpaces\\EquipmentSpaces\\Benefits\\" + benefit));
			}
			// Lists passed in by the caller are appended to and reordered in place.
			if (addedBenefits == null)
				addedBenefits = new List<Benefit>();
			if (benefitLevel == null)
				benefitLevel = new List<int>();
			bool cursed = false;

			// At power above 0 there is a 20% chance of a curse. Benefits without a Curse get
			// weight 0. Binomial with probability 0.0 yields 0, so curseLevel is 1 and power rises
			// by 2 (3 becomes 5).
			if (power > 0 && r.NextDouble() < 0.2)
			{
				List<int> curseWeights = new List<int>();
				for (int i = 0; i < equipmentSpace.Benefits.Count; i++)
				{
					if (equipmentSpace.Benefits[i].Curse != null)
						curseWeights.Add(equipmentSpace.BenefitWeights[i]);
					else
						curseWeights.Add(0);
				}
				addedBenefits.Add(equipmentSpace.Benefits[GeneratorHelper.WeightedPick(curseWeights, r)].Curse);
				int curseLevel = GeneratorHelper.Binomial(power - 1, 0.0, r) + 1;
				benefitLevel.Add(curseLevel);
				power += curseLevel * 2;
				cursed = true;
			}

			// Each power point either adds a new benefit with level 1 or raises an existing
			// benefit's level by one.
			for (int i = 0; i < power; i++)
			{
				// calculate weightings for the new benefits
				List<Benefit> currentPossibleBenefits = new List<Benefit>();
				List<int> weights = new List<int>();
				for (int i2 = 0; i2 < equipmentSpace.Benefits.Count; i2++)
				{
					Benefit b = equipmentSpace.Benefits[i2];
					bool dup = false;
					foreach (Benefit ab in addedBenefits)
					{
						// Skips benefits already present and any benefit whose curse is present.
						if (ab == b || b.Curse == ab)
						{
							dup = true;
							break;
						}
					}
					if (dup)
						continue;

					currentPossibleBenefits.Add(b);
					weights.Add(equipmentSpace.BenefitWeights[i2]);
				}

				// The first point always adds a benefit. Later points add one only while fewer
				// than 5 exist, candidates remain and a roll succeeds. That chance is
				// sqrt(i+1)-sqrt(i), about 0.41 at i=1 and 0.27 at i=3.
				if (i == 0 ||
					(addedBenefits.Count < 5 && currentPossibleBenefits.Count != 0 && r.NextDouble() < Math.Sqrt(i + 1) - Math.Sqrt(i)))
				{
					addedBenefits.Add(currentPossibleBenefits[GeneratorHelper.WeightedPick(weights, r)]);
					benefitLevel.Add(1);
				}
				else
				{
					// When cursed, r.Next(Count-1)+1 never picks index 0, where the curse was
					// appended into lists that started empty.
					if (cursed)
						benefitLevel[r.Next(benefitLevel.Count - 1) + 1]++;
					else
						benefitLevel[r.Next(benefitLevel.Count)]++;
				}
			}

			// sort the arrays from largest to smallest level.
			for (int i = 0; i < addedBenefits.Count - 1; i++)
			{
				// Sorts both parallel lists together by descending level, so index 0 holds the
				// strongest benefit.
				for (int i2 = i + 1; i2 < addedBenefits.Count; i2++)
				{
					if (benefitLevel[i] < benefitLevel[i2])
					{
						int temp = benefitLevel[i];
						benefitLevel[i] = benefitLevel[i2];
						benefitLevel[i2] = temp;

						Benefit temp2 = addedBenefits[i];
						addedBenefits[i] = addedBenefits[i2];
						addedBenefits[i2] = temp2;
					}
				}
			}

			// The prefix comes from the highest-level benefit and the suffix from the second, when
			// they exist.
			int prefix = addedBenefits.Count > 0 ? 0 : -1;
			int suffix = addedBenefits.Count > 1 ? 1 : -1;
			// The skill level is level*PerLevel + benefitLevel*PerPower +
			// benefitLevel*level*PerPowerLevel, truncated. With level 4, benefit level 2 and
			// factors 0.5, 1 and 0.25, that gives 2+2+2=6.
			for (int i = 0; i < addedBenefits.Count; i++)
				e.AddSkill(SkillGenerator.GenerateItemSkill(addedBenefits[i].BenefitSpace, r.Next(), (int)((level * addedBenefits[i].PerLevel) + (benefitLevel[i] * addedBenefits[i].PerPower) + (benefitLevel[i] * level * addedBenefits[i].PerPowerLevel))));
		
			MaterialGenerator.MaterialDescription material = MaterialGenerator.GetMaterialName(equipmentSpace.MaterialName, level);
			// "$type" is filled in later by GenerateGear.
			e.Name = material.MaterialName + " $type ";
			if (suffix != -1)
			{
				e.Name = addedBenefits[prefix].Prefix + " " + e.Name;
				e.Name += addedBenefits[suffix].Suffix;
			}
			else if (prefix != -1)
			{
				e.Name = addedBenefits[prefix].Prefix + " " + e.Name;
			}
			e.Name += material.MaterialLevel > 0 ? " +" + material.MaterialLevel : "";
		}
	}
}
