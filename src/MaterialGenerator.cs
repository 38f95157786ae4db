/*
 * Builds and caches, for each named material set, a sequence of material names indexed by level,
 * so that each level always maps to the same name. The static ContentManager must be assigned
 * before the first call, because an unseen material name is loaded through it. Per-name state
 * (current powers, use counts and the names already built) is kept in a static dictionary and
 * extended only as far as the highest level requested. Each new name is chosen by a pressure
 * scheme that spreads picks across the eligible base materials in proportion to their Scalar
 * values.
 */
using InfiniteCave.GameData;
using Microsoft.Xna.Framework.Content;
using System;
using System.Collections.Generic;
using System.Linq;

namespace InfiniteCave
{
    public class MaterialGenerator
    {
        public static ContentManager ContentManager;

        /// <summary>
        /// Holds the running state for one loaded material: the names built so far plus one power
        /// and one use count per base material, all indexed in step with the Material's entries.
        /// </summary>
        class MaterialGenerationDescription
        {
            Material material;
            List<MaterialDescription> allNames;
            int lastPick;
            List<double> currentPowers;
            List<int> currentLevels = new List<int>();

            /// <summary>
            /// Every power starts at its entry's BasePower and every use count at 0, so the first
            /// name built from an entry gets level 0.
            /// </summary>
            public MaterialGenerationDescription(Material m)
            {
                material = m;
                allNames = new List<MaterialDescription>();
                lastPick = -1;
                currentPowers = new List<double>();
                currentLevels = new List<int>();
                for (int i = 0; i < material.Count; i++)
                {
                    currentPowers.Add(material[i].BasePower);
                    currentLevels.Add(0);
                }
            }

            public Material Material { get => material; set => material = value; }
            public List<MaterialDescription> AllNames { get => allNames; set => allNames = value; }
            public int LastPick { get => lastPick; set => lastPick = value; }
            public List<double> CurrentPowers { get => currentPowers; set => currentPowers = value; }
            public List<int> CurrentLevels { get => currentLevels; set => currentLevels = value; }
        }

        /// <summary>
        /// Keyed by the material name passed to GetMaterialName; entries are never removed, so
        /// their state keeps growing for the rest of the run.
        /// </summary>
        static Dictionary<string, MaterialGenerationDescription> LoadedMaterials = new Dictionary<string, MaterialGenerationDescription>();
        static List<List<int>> CurrentLevel = new List<List<int>>();

        public class MaterialDescription
        {
            string materialName;
            int materialLevel;

            public MaterialDescription(string materialName, int materialLevel)
            {
                this.materialName = materialName;
                this.materialLevel = materialLevel;
            }

            public string MaterialName { get => materialName; }
            public int MaterialLevel { get => materialLevel; }
        }

        /// <summary>
        /// Level is 1-based: level 1 returns AllNames[0], and a level of 0 or less fails on the
        /// final index. Repeated calls for lower levels return cached names without advancing any
        /// state.
        /// </summary>
        public static MaterialDescription GetMaterialName(string materialName, int level)
        {
            MaterialGenerationDescription materialDesc;
            if (!LoadedMaterials.ContainsKey(materialName))
            {
                materialDesc = new MaterialGenerationDescription(ContentManager.Load<GameData.Material>("GearSpaces\\EquipmentSpaces\\Materials\\" + materialName));
                LoadedMaterials.Add(materialName, materialDesc);
            }
            else
            {
                materialDesc = LoadedMaterials[materialName];
            }

            if (materialDesc.AllNames.Count < level)
            {
                // This continues after the names already held, and each pass tests eligibility at
                // the level of the name it adds (generateL + 1).
                for (int generateL = materialDesc.AllNames.Count; generateL < level; generateL++)
                {
                    // Starts at MaxValue so the first eligible entry always wins; because the test
                    // below is strict, ties go to the lower index.
                    double pressure = Double.MaxValue;
                    int pick = -1;

                    for (int m = 0; m < materialDesc.Material.BaseMaterials.Count; m++)
                    {
                        if (materialDesc.Material[m].MinLevel <= generateL + 1)
                        {
                            if (materialDesc.Material[m].MaxLevel == -1 || materialDesc.Material[m].MaxLevel >= generateL + 1)
                            {
                                // (1 - power) / Scalar is how much common pressure this entry
                                // needs to reach power 1. With Scalars of 1 and powers 0 and 0.5,
                                // the values are 1 and 0.5, so entry 1 is picked with pressure
                                // 0.5. The index in LastPick is left out of the contest.
                                if (m != materialDesc.LastPick && (1 - materialDesc.CurrentPowers[m]) / materialDesc.Material[m].Scalar < pressure)
                                {
                                    pressure = (1 - materialDesc.CurrentPowers[m]) / materialDesc.Material[m].Scalar;
                                    pick = m;
                                }
                            }
                        }
                    }
                    // Pick stays -1 only when no entry is eligible at this level apart from
                    // LastPick.
                    if (pick != -1)
                    {
                        // A pressure of 0 or below means the picked entry is already at or above
                        // 1, so no powers are raised.
                        if (pressure > 0)
                        {
                            for (int i = 0; i < materialDesc.Material.Count; i++)
                            {
                                if (materialDesc.Material[i].MinLevel <= generateL + 1)
                                {
                                    if (materialDesc.Material[i].MaxLevel == -1 || materialDesc.Material[i].MaxLevel >= generateL + 1)
                                    {
                                        if (i != materialDesc.LastPick)
                                        {
                                            // Each eligible entry grows by pressure times its
                                            // Scalar, which lifts the picked entry to exactly 1.
                                            // In the example above, the powers become 0.5 and 1.0.
                                            materialDesc.CurrentPowers[i] += pressure * materialDesc.Material[i].Scalar;
                                        }
                                    }
                                }
                            }
                        }

                        // Spending one unit resets the winner below the others. In the example the
                        // powers become 0.5 and 0, so entry 0 wins the next level.
                        materialDesc.CurrentPowers[pick]--;
                        materialDesc.CurrentLevels[pick]++;
                    }
                    else
                    {
                        throw new Exception("No material works: " + materialName + " level " + level);
                    }
                    // The level stored is the count after incrementing minus one, so an entry's
                    // first appearance is level 0, its second is level 1, and so on.
                    materialDesc.AllNames.Add(new MaterialDescription(materialDesc.Material[pick].Name, materialDesc.CurrentLevels[pick] - 1));
                }
            }
            return materialDesc.AllNames[level - 1];
        }
    }
}
