/*
 * Fills a store category with gear, either rolled from its weighted gear spaces or made once per
 * listed space.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InfiniteCave.GameData;
namespace InfiniteCave{
    class StoreGenerator{
        public static void GenerateCategoryGear(StoreCategory category, int level, int seed){
            Random rand = new Random(seed);
            category.AvailableGear = new List<Gear>();
            if(category.Weights.Count() != 0){
                // The index advances only when the new gear is not already present, so a duplicate
                // causes that slot to be rerolled.
                for(int i = 0; i < category.LevelOffset.Count; ){
                    // For example, level 5 with an offset of -1, MaxLevelOffsets of 2 and
                    // PerLevelOffset of 0.5 gives 5 - 1 + 2 * 0.5 = 5. The result is never below
                    // 1.
                    int gearLevel = Math.Max(level + category.LevelOffset[i] + (int) (Math.Min(category.MaxLevelOffsets, level - 1) * category.PerLevelOffset[i]), 1);
                    int hitGearLevel = GeneratorHelper.Binomial(gearLevel, category.PowerProb[i] + Math.Min(category.MaxPowerLevels, level - 1) * category.PowerProbPerLevel[i], rand);
                    // When PowerForced is set, the hit level passed in is at least 1.
                    Gear g = GearGenerator.GenerateGear(category.AvailableGearSpaces[GeneratorHelper.WeightedPick(category.Weights, rand)], gearLevel, rand.Next(), category.PowerForced[i] ? Math.Max(hitGearLevel, 1) : hitGearLevel);
                    if(category.AvailableGear.IndexOf(g) == -1){
                        category.AvailableGear.Add(g);
                        i++;
                    }
                }
            }else{
                // Without weights, each gear space is generated once at the store's level, and no
                // random rolls are made.
                foreach(string s in category.AvailableGearSpaces){
                    category.AvailableGear.Add(GearGenerator.GenerateGear(s, level));
                }
            }
        }
    }
}
