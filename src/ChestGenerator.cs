/*
 * Fills a chest with generated gear and item stacks by spending its gold, using a Random seeded
 * from the chest's seed so the rolls made here repeat for the same seed. Each roll draws a price.
 * An affordable price buys one piece of gear or a stack of items, which is merged into an equal
 * existing entry or appended, and the price is taken from the gold. The static ChestGeneratorInfo
 * supplies the weights and tables and must be assigned before GenerateChest runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    //a class to help generating chests
    class ChestGenerator
    {
        public static ChestGeneratorInfo ChestGeneratorInfo;
        //generates a chest
        public static void GenerateChest(Chest c)
        {
            c.Generated = true;
            c.Entries = new List<ContentEntry<Gear>>();
            
            Random r = new Random(c.Seed);
            // Prices are drawn below the larger of gold+15 and 40, so more rolls miss as gold
            // falls. With gold 0 no roll can succeed, and the loop ends after five misses.
            // Successful rolls never restore this counter.
            int failedRollsLeft = 5;
            while (failedRollsLeft > 0)
            {
                //decide what item
                int costItem = r.Next(Math.Max(c.Gold + 15, 40));
                if (costItem < c.Gold)
                {
                    
                    Gear generatedItem;
                    // numItem stays 1 for gear. The level below is uniform over MinLevel..MaxLevel
                    // inclusive: with 3 and 5, 3*NextDouble() truncates to 0–2, giving 3–5.
                    int numItem = 1;
                    //level
                    int level = c.MinLevel + (int)((c.MaxLevel- c.MinLevel+1) * r.NextDouble());
                    //determine if we are making a piece of gear or an item
                    if (r.NextDouble() > ChestGeneratorInfo.ItemChance)
                    {
                        //gear
                        //determine bonus type
                        double magicCost = 0.0125;
                        double magicStepDiff = 0.00125;
                        // The second argument grows with the item's price and with MinLevel capped
                        // at 10: price 40 at MinLevel 4 gives 40 * (0.0125 + 0.005) = 0.7.
                        int binomialCount = GeneratorHelper.Binomial(level, costItem * (magicCost + magicStepDiff * Math.Min(c.MinLevel, 10)), r);
                        int equipmentSpace = GeneratorHelper.WeightedPick(ChestGeneratorInfo.EquipmentSpacesWeights, r);
                        generatedItem = GearGenerator.GenerateGear(ChestGeneratorInfo.EquipmentSpaces[equipmentSpace], level, r.Next(), binomialCount);
                    }
                    else
                    {
                        //item
                        int itemSpace = GeneratorHelper.WeightedPick(ChestGeneratorInfo.ItemGenerationWeights, r);
                        generatedItem = GearGenerator.GenerateGear(ChestGeneratorInfo.ItemGenerationSpaces[itemSpace], level);
                        // Integer division: price 25 with CostPerItem 10 gives 2, and a price
                        // below the per-item cost still yields 1.
                        numItem = Math.Max(costItem/ChestGeneratorInfo.CostPerItem[itemSpace], 1);
                    }
                    //see if it is already in the entries
                    bool alreadyComplete = false;
                    foreach (ContentEntry<Gear> entry in c.Entries)
                    {
                        // An equal item only raises the existing entry's count, so each distinct
                        // item appears once in Entries.
                        if (entry.Content.Equals(generatedItem))
                        {
                            entry.Count += numItem;
                            alreadyComplete = true;
                            break;
                        }
                    }

                    if (!alreadyComplete)
                    {
                        ContentEntry <Gear> entry = new ContentEntry<Gear>();
                        entry.Content = generatedItem;
                        entry.Count = numItem;
                        c.Entries.Add(entry);
                    }
                    c.Gold -= costItem;
                }
                else
                {
                    failedRollsLeft--;
                }
            }

            //adjust gold
            c.Gold = (int)(c.Gold*Math.Pow(1.1, c.MaxLevel));

            //copy over the original entries
            c.OriginalEntries = c.Entries.Select(entry => entry.Clone()).ToList();
        }

        
    }
}
