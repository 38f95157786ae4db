/*
 * Enumerates skills from a SkillSpace by splitting each variable piece's total over that piece's
 * level caps in each enumerated way, then taking every cross-product of those per-piece splits.
 * GenerateAllCombinations lists the splits for one piece. The three public methods call it once
 * per piece. They then either walk an odometer over the resulting lists, building each skill
 * through SkillGenerator.GenerateSkill, or simply multiply the list lengths. GenerateAllSkills
 * keeps the skills in a list, GenerateAllSkillsInPlace hands each one to a callback, and
 * CountSkills returns how many skills the odometer visits.
 */
using InfiniteCave.GameData;
using System;
using System.Collections.Generic;


namespace InfiniteCave.Tools
{
    class AllSkillGenerator
    {
        /// <summary>
        /// Returns one skill per choice of split for each piece, with the last piece changing
        /// fastest. With no variable pieces the loop still runs once and yields one skill.
        /// </summary>
        public static List<Skill> GenerateAllSkills(SkillSpace skillSpace)
        {
            List<Skill> skills = new List<Skill>();

            // One basis serves every skill: its Levels array is overwritten in place on each pass,
            // and its entries refer to lists held in allCombinations.
            SkillBasis basis = new SkillBasis();
            basis.Levels = new List<int>[skillSpace.VariablePieces.Length];
            basis.Basis = skillSpace;

            List<List<int>>[] allCombinations = new List<List<int>>[skillSpace.VariablePieces.Length];

            for (int i = 0; i < skillSpace.VariablePieces.Length; i++)
           {
                // MaxLevels[i] supplies the bin caps and VariablePieces[i] the amount to spread.
                // Each returned list has at least one entry, so index 0 below is always valid.
                allCombinations[i] = GenerateAllCombinations(skillSpace.MaxLevels[i], skillSpace.VariablePieces[i]);
            }

            bool continueLooping = true;
            int[] combinationTracker = new int[skillSpace.VariablePieces.Length];

            while (continueLooping)
            {
                for (int i = 0; i < basis.Levels.Length; i++)
                {
                    basis.Levels[i] = allCombinations[i][combinationTracker[i]];
                }

                skills.Add(SkillGenerator.GenerateSkill(basis, skillSpace, "test skill", 0));

                //step forward through all of the combinations
                int idx;
                // Odometer step: the rightmost index not yet at its last entry advances, and the
                // loop stops there. Indices already at their last entry wrap to 0 and carry left.
                // For list sizes [2,3] the order is [0,0],[0,1],[0,2],[1,0],[1,1],[1,2]; then both
                // wrap and idx ends at -1.
                for (idx = combinationTracker.Length - 1; idx >= 0; idx--)
                {
                    if (combinationTracker[idx] != allCombinations[idx].Count - 1)
                    {
                        combinationTracker[idx]++;
                        break;
                    }
                    else
                    {
                        combinationTracker[idx] = 0;
                    }
                }

                //if idx == -1, we have gone through every combination
                if (idx == -1)
                {
                    continueLooping = false;
                }
            }

            return skills;

        }

        /// <summary>
        /// Same enumeration and order as GenerateAllSkills, but skills are not kept, so memory does
        /// not grow with their number.
        /// </summary>
        public static void GenerateAllSkillsInPlace(SkillSpace skillSpace, Action<Skill> skillAction)
        {
            SkillBasis basis = new SkillBasis();
            basis.Levels = new List<int>[skillSpace.VariablePieces.Length];
            basis.Basis = skillSpace;

            List<List<int>>[] allCombinations = new List<List<int>>[skillSpace.VariablePieces.Length];

            for (int i = 0; i < skillSpace.VariablePieces.Length; i++)
            {
                allCombinations[i] = GenerateAllCombinations(skillSpace.MaxLevels[i], skillSpace.VariablePieces[i]);
            }

            bool continueLooping = true;
            int[] combinationTracker = new int[skillSpace.VariablePieces.Length];

            while (continueLooping)
            {
                for (int i = 0; i < basis.Levels.Length; i++)
                {
                    basis.Levels[i] = allCombinations[i][combinationTracker[i]];
                }

                // Every skill gets the same name and 0. The basis passed here is overwritten on
                // the next pass.
                skillAction(SkillGenerator.GenerateSkill(basis, skillSpace, "test skill", 0));

                //step forward through all of the combinations
                int idx;
                for (idx = combinationTracker.Length - 1; idx >= 0; idx--)
                {
                    if (combinationTracker[idx] != allCombinations[idx].Count - 1)
                    {
                        combinationTracker[idx]++;
                        break;
                    }
                    else
                    {
                        combinationTracker[idx] = 0;
                    }
                }

                //if idx == -1, we have gone through every combination
                if (idx == -1)
                {
                    continueLooping = false;
                }
            }

        }

        /// <summary>
        /// The product of the split counts equals the number of odometer steps in the other two
        /// methods. With no pieces the empty product is 1.
        /// </summary>
        public static int CountSkills(SkillSpace skillSpace)
        {

            SkillBasis basis = new SkillBasis();
            basis.Levels = new List<int>[skillSpace.VariablePieces.Length];
            basis.Basis = skillSpace;

            List<List<int>>[] allCombinations = new List<List<int>>[skillSpace.VariablePieces.Length];

            for (int i = 0; i < skillSpace.VariablePieces.Length; i++)
            {
                allCombinations[i] = GenerateAllCombinations(skillSpace.MaxLevels[i], skillSpace.VariablePieces[i]);
            }

            int totalCombinations = 1;

            for (int i = 0; i < allCombinations.Length; i++)
            {
                totalCombinations *= allCombinations[i].Count;
            }

            return totalCombinations;
        }


        /// <summary>
        /// Walks splits of total across the bins, using their values as caps, starting from a
        /// left-to-right fill. For bins [2,1,2] and total 3 it returns [2,1,0], [2,0,1], [1,1,1],
        /// [1,0,2], [0,1,2]. The do-while stores the first split before any test, so the result is
        /// never empty.
        /// </summary>
        public static List<List<int>> GenerateAllCombinations(List<int> bins, int total)
        {
            List<List<int>> combinations = new List<List<int>>();
            int[] combination = new int[bins.Count];
            bool keepLooping = true;

            //generate the first combination, pour from left to right
            int runningTotal = total;
            // Fill each bin to capacity in turn until the remainder fits in one bin.
            for (int i = 0; i < bins.Count; i++)
            {
                if (bins[i] >= runningTotal) //if theres more in bin than the remaining value
                {
                    combination[i] = runningTotal;
                    break;
                }
                else
                {
                    combination[i] = bins[i];
                    runningTotal -= bins[i];
                }
            }

            do
            {
                // A copy is stored because combination keeps changing in place.
                combinations.Add(new List<int>(combination));

                //move from the last made combination to the next one
                int lastNonZero = 0; //the rightmost element thats >0
                for (int i = bins.Count - 1; i >= 0; i--)
                {
                    if (combination[i] > 0)
                    {
                        lastNonZero = i;
                        break;
                    }
                }


                //shift the last thing one left when its all the way on the right
                if (lastNonZero == bins.Count - 1)
                {
                    // The last bin is occupied. Empty the trailing run of full bins plus the first
                    // not-full bin to their left, tallying the removed units in leftSum. From
                    // [2,0,1] only the last bin is cleared, so leftSum is 1.
                    int leftSum = 0;
                    int rightMost = bins.Count - 1;
                    for (int i = rightMost; i >= 0; i--)
                    {
                        leftSum += combination[i];

                        if (combination[i] != bins[i])
                        {
                            combination[i] = 0;
                            break;
                        }
                        else
                        {
                            combination[i] = 0;
                        }
                    }

                    //this is the end of the loop, so leave
                    if (leftSum == total)
                    {
                        // All units sat in the cleared suffix, so none can move further right; the
                        // split just stored was the final one, as [0,1,2] is in the example.
                        keepLooping = false;
                        continue;
                    }

                    //move along we need to go shove more left
                    bool foundNonZeroBin = false;
                    // rightMost still points at the last bin; step left past the emptied bins to
                    // the nearest occupied one.
                    while (!foundNonZeroBin)
                    {
                        rightMost--;
                        if (combination[rightMost] > 0)
                        {
                            foundNonZeroBin = true;
                        }
                    }

                    // Take one unit from that bin and pour it, together with the cleared units,
                    // into the bins to its right, filling each to capacity. From [2,0,1]: bin 0
                    // drops to 1 and leftSum becomes 2. Bin 1 takes 1 and bin 2 takes 1, giving
                    // [1,1,1].
                    combination[rightMost]--;
                    leftSum++;

                    while (leftSum != 0)
                    {
                        rightMost++;
                        if (bins[rightMost] < leftSum)
                        {
                            combination[rightMost] = bins[rightMost];
                            leftSum -= bins[rightMost];
                        }
                        else
                        {
                            combination[rightMost] = leftSum;
                            break;
                        }
                    }
                }
                else
                {
                    // lastNonZero is the rightmost nonzero bin, so the bin to its right is empty, and
                    // moving one unit into it gives the next combination.
                    combination[lastNonZero]--; //decrement the left
                    combination[lastNonZero + 1]++; //increment the right
                }

            } while (keepLooping);


            return combinations;
        }
    }
}
