/*
 * Runs a skill's line-based script to work out everything using it does: stat changes, battle
 * effects added, changed or dispelled, reactions to queue, and animation command threads to play
 * it back. CalculateSkill first gathers the skill modifiers of battle effects that reach the user
 * and sorts them by priority. Before each script line runs, the modifiers that line's
 * GeneratedScriptPriority still allows are applied, and these can rewrite the line into several
 * others through ModifyLine and GenerateDynamicResponseKey. Lines are parsed into key/value maps
 * by GetExpressionValues and run in order, with If, Else, Loop, Select and Copy lines editing
 * CurrentScript and GeneratedScriptPriority in step and moving the line cursor. Values made by one
 * line reach later lines through a shared links list whose "-Link-n-" placeholders are filled in
 * just before a line runs. A final pass turns the resulting CHP into deaths and revivals and
 * splices matching commands into the animation threads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    // This class is in charge of calculating what the effect of triggering a skill will be.
    public class SkillCalculator
    {
        /// <summary>
        /// Refers to one skill modifier by the battle effect that owns it and its index in that
        /// effect's BaseEffect.SkillModifiers. Priority and GetModifier read that list each time
        /// they are called rather than keeping their own copy of the modifier.
        /// </summary>
        private class SkillModifierLocation : IComparable<SkillModifierLocation>
        {
            public BattleEffect BattleEffect;
            public int Number;
            public int Priority { get { return BattleEffect.BaseEffect.SkillModifiers[Number].Priority; } }
            public SkillModifierLocation(BattleEffect battleEffect, int number)
            {
                this.BattleEffect = battleEffect;
                this.Number = number;
            }
            public int CompareTo(SkillModifierLocation other)
            {
                // Subtracting the two priorities gives a negative, zero or positive result, so
                // List.Sort orders modifiers by ascending Priority: 2 against 5 gives -3 and puts
                // the 2 first. List.Sort is not stable, so modifiers with equal Priority have no
                // guaranteed order relative to each other.
                return BattleEffect.BaseEffect.SkillModifiers[Number].Priority - other.BattleEffect.BaseEffect.SkillModifiers[other.Number].Priority;
            }
            public SkillModifier GetModifier()
            {
                return BattleEffect.BaseEffect.SkillModifiers[Number];
            }

        }

        // Calculates what the skill will do if everything goes as currently planned.
        public static void CalculateSkill(List<BattleEffect> battleEffects, CombatSkill currentSkill, StatCalculator statCalculator, List<ReactiveEffect> reactiveEffects, List<BattleEffect> dispelledEffects, bool animate, int seed)
        {
            // One seeded generator serves every roll of this call. Calculate, If expressions,
            // StatDelta amounts, Effect durations and SetEffect values each pass random.Next() on
            // as their own seed, and Select draws from it directly, so the same seed and script
            // give the same results. Adding or removing one roll shifts every later one.
            // TargetExists, Sort, Iterations and modifier checks evaluate without a seed and take
            // nothing from it.
            Random random = new Random(seed);
            // The OnSkill reaction is queued ahead of every reaction the script lines produce.
            reactiveEffects.Add(ReactiveEffect.OnSkill(currentSkill.User, currentSkill));
            List<SkillModifierLocation> skillModifiers = new List<SkillModifierLocation>();
            // Gathers the skill modifiers of the battle effects that apply to the user
            foreach (BattleEffect effect in battleEffects)
            {
                // The calculator is pointed at each battle effect in turn while that effect's
                // modifiers are checked against the user.
                statCalculator.CurrentBattleEffect = effect;
                for (int modifierNumber = 0; modifierNumber < effect.BaseEffect.SkillModifiers.Count; modifierNumber++)
                {
                    // With a user, a modifier is kept when the user is among the combatants its
                    // Targets string selects for this effect. With no user, only modifiers whose
                    // Targets is exactly "All" are kept.
                    if (currentSkill.User != null)
                    {
                        if (effect.GetTargets(effect.BaseEffect.SkillModifiers[modifierNumber].Targets).Contains(currentSkill.User))
                        {
                            skillModifiers.Add(new SkillModifierLocation(effect, modifierNumber));
                        }
                    }
                    else if (effect.BaseEffect.SkillModifiers[modifierNumber].Targets == "All")
                    {
                        skillModifiers.Add(new SkillModifierLocation(effect, modifierNumber));
                    }
                }
            }
            // The current battle effect is cleared once gathering ends, and the skill and its user
            // become the context for every expression the script evaluates from here on.
            statCalculator.CurrentBattleEffect = null;
            statCalculator.CurrentCombatSkill = currentSkill;
            statCalculator.CurrentCombatant = currentSkill.User;
            // After sorting, a modifier's position in this list, not its Priority value, is the
            // number that GeneratedScriptPriority entries are compared with.
            skillModifiers.Sort();
            // Animation commands are gathered per thread. Thread 0 always exists, and a StatDelta
            // or Animate line naming a higher Thread pads the list with empty threads up to that
            // index.
            List<List<string>> threads = new List<List<string>>();
            threads.Add(new List<string>());
            // Each combatant an animation command refers to gets a position here the first time it
            // is used, and commands carry that position rather than the battle index. For example,
            // the first combatant hit becomes 0 even if it is c3.
            List<Combatant> combatantLocations = new List<Combatant>();
            List<string> links;
            // When the skill already has a Links list, links is that same list object, so every
            // slot appended below is added to currentSkill.Links itself.
            if (currentSkill.Links != null)
            {
                links = currentSkill.Links;
            }
            else
            {
                links = new List<string>();
            }

            // Runs before any StatDelta line adds into StatDeltas or NumCHPDeltas, which the final
            // death pass reads.
            statCalculator.ResetDeltas();

            // Populates links for Second script links (From battle effect skillmodifiers added ad definitely effects)
            for (int line = 0; line < currentSkill.CurrentScript.Count; line++)
            {
                // Reserves one empty slot for each comma-separated entry of every Link key already
                // in the script, in line order, so "Link:'Calculate-0,StatDelta-1'" reserves two
                // slots. PopulateLinks later fills a slot by its index. Lines written by modifiers
                // get their slots from ApplySkillModifier's Prelink handling instead.
                Dictionary<string, string> lineValues = GetExpressionValues(currentSkill.CurrentScript[line]);
                if (lineValues.ContainsKey("Link"))
                {
                    int maxLink = lineValues["Link"].Split(',').Length;
                    for (int i = 0; i < maxLink; i++)
                    {
                        links.Add("");
                    }
                }
            }

            // Modifies gathered data based off skill modifiers in applicable battleEffects
            for (int line = 0; line < currentSkill.CurrentScript.Count; line++)
            {
                // Set before modifiers and execution so other code can tell which line is current.
                // It is the index in the script as it stands now, and that index shifts as loops
                // and copies expand the script.
                currentSkill.CurrentScriptLine = line;
                // Applies modifiers with their priorities between script lines
                int skillModifierNumberToLookAt = currentSkill.GeneratedScriptPriority[line];
                for (int applicableSkillModifiers = skillModifierNumberToLookAt; applicableSkillModifiers < skillModifiers.Count; applicableSkillModifiers++)
                {
                    // Each call tests whatever now sits at this index. Once a modifier replaces
                    // the line, the remaining modifiers are tested against the first line of its
                    // response, and the other response lines wait until the outer loop reaches
                    // them. battleEffects.IndexOf supplies the effect's number that "#this"
                    // references produce.
                    ApplySkillModifier(line, skillModifiers[applicableSkillModifiers].BattleEffect, battleEffects.IndexOf(skillModifiers[applicableSkillModifiers].BattleEffect),
                        skillModifiers[applicableSkillModifiers].GetModifier(), applicableSkillModifiers, currentSkill, links, statCalculator);
                }
                // Replaces dynamic links with links already calculated
                if (links.Count > 0)
                {
                    // Every slot is substituted. The trailing dash in "-Link-1-" stops it matching
                    // inside "-Link-12-". A slot no earlier line has filled is still an empty
                    // string and substitutes as nothing, so a line that produces a value has to
                    // run before the lines that read it.
                    if (currentSkill.CurrentScript[line].Contains("-Link-"))
                    {
                        for (int i = 0; i < links.Count; i++)
                        {
                            currentSkill.CurrentScript[line] = currentSkill.CurrentScript[line].Replace("-Link-" + i + "-", links[i]);
                        }
                    }
                }
                // Does stuff with data without replacing anything
                Dictionary<string, string> line_values = GetExpressionValues(currentSkill.CurrentScript[line]);
                if (line_values.ContainsKey("Statement"))
                {
                    switch (line_values["Statement"])
                    {
                        case "Calculate":
                            // The result is turned into text in invariant culture so a later
                            // expression always reads a decimal point, never a comma: 2.5 becomes
                            // "2.5".
                            double result = Calculator.EvaluateExpression(line_values["Expression"], statCalculator, random.Next());
                            if (line_values.ContainsKey("Link"))
                            {
                                PopulateLinks(line_values["Link"], "Calculate", links, result.ToString(CultureInfo.InvariantCulture));
                            }
                            break;
                    }
                }
                else if (line_values.ContainsKey("Control"))
                {
                    switch (line_values["Control"])
                    {
                        case "If":
                            statCalculator.CurrentCombatSkill = currentSkill;
                            // Conditions are combined with OR. ifTrue starts false and every check
                            // below can only set it, so a line with both Expression and
                            // HasCondition is true when either one holds.
                            bool ifTrue = false;
                            if (line_values.ContainsKey("Expression")) // If there is a condition
                            {
                                // Any nonzero result counts as true.
                                if (Calculator.EvaluateExpression(line_values["Expression"], statCalculator, random.Next()) != 0)
                                {
                                    ifTrue = true;
                                }
                            }
                            // Looks for a battle effect on any of the comma-separated Target
                            // combatants. "This" compares the effect's base with entry Number of
                            // this skill's SkillEffects, and any other value compares the effect's
                            // Name. With Dispelled:'false' the effect must not be in
                            // dispelledEffects, with any other Dispelled value it must be in it,
                            // and without the key either state counts.
                            if (line_values.ContainsKey("HasCondition"))
                            {
                                foreach (BattleEffect battleEffect in battleEffects)
                                {
                                    string[] targets = line_values["Target"].Split(',');
                                    for (int i = 0; i < targets.Length; i++)
                                    {
                                        Combatant statusTarget = statCalculator.GetTarget(targets[i]);
                                        if (line_values["HasCondition"] == "This" && battleEffect.MainTarget == statusTarget)
                                        {
                                            if (currentSkill.BaseSkill.SkillEffects[int.Parse(line_values["Number"])] == battleEffect.BaseEffect)
                                            {
                                                if (line_values.ContainsKey("Dispelled"))
                                                {
                                                    if (line_values["Dispelled"] == "false")
                                                    {
                                                        if (!dispelledEffects.Contains(battleEffect))
                                                        {
                                                            ifTrue = true;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (dispelledEffects.Contains(battleEffect))
                                                        {
                                                            ifTrue = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    ifTrue = true;
                                                }
                                            }
                                        }
                                        else if (battleEffect.Name == line_values["HasCondition"])
                                        {
                                            if (battleEffect.MainTarget == statusTarget)
                                            {
                                                if (line_values.ContainsKey("Dispelled"))
                                                {
                                                    if (line_values["Dispelled"] == "false")
                                                    {
                                                        if (!dispelledEffects.Contains(battleEffect))
                                                        {
                                                            ifTrue = true;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (dispelledEffects.Contains(battleEffect))
                                                        {
                                                            ifTrue = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    ifTrue = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // True when the root types of DamageType include BaseDamageType, so a
                            // line with BaseDamageType also needs a DamageType key.
                            if (line_values.ContainsKey("BaseDamageType"))
                            {
                                if (DamageType.GetDamageRoots(line_values["DamageType"]).Contains(line_values["BaseDamageType"]))
                                {
                                    ifTrue = true;
                                }
                            }
                            // One located skill effect whose Tags satisfy the pattern is enough.
                            // MatchTags reads '|' as AND and '-' as negation, so "Fire|-Boss"
                            // needs Fire and no Boss.
                            if (line_values.ContainsKey("EffectTag"))
                            {
                                List<SkillEffect> skillEffects = FindSkillEffects(battleEffects, currentSkill, line_values, statCalculator);
                                foreach (SkillEffect mainEffect in skillEffects)
                                {
                                    if (MatchTags(line_values["EffectTag"], mainEffect.Tags, '|', ' '))
                                    {
                                        ifTrue = true;
                                    }
                                }
                            }
                            if (line_values.ContainsKey("BattleEffectBaseTag"))
                            {
                                // The same tag test, applied to the base-effect tags of the battle
                                // effects FindBattleEffects selects. That lookup needs either a
                                // Target key or a Number index.
                                List<BattleEffect> mainEffects = FindBattleEffects(battleEffects, dispelledEffects, currentSkill, line_values, statCalculator);
                                foreach (BattleEffect mainEffect in mainEffects)
                                {
                                    if (MatchTags(line_values["BattleEffectBaseTag"], mainEffect.BaseEffect.Tags, '|', ' '))
                                    {
                                        ifTrue = true;
                                    }
                                }
                            }
                            if (line_values.ContainsKey("TargetExists"))
                            {
                                for (int i = 0; i < statCalculator.Combatants.Count; i++)
                                {
                                    // "$target" is replaced with each combatant's "c" index in
                                    // turn, so with three combatants the expression is tried as
                                    // c0, c1 and c2, and one nonzero result is enough.
                                    if (Calculator.EvaluateExpression(line_values["TargetExists"].Replace("$target", "c" + i), statCalculator) != 0)
                                    {
                                        ifTrue = true;
                                    }
                                }
                            }
                            // Walks forward counting nesting: a nested If adds a level and an
                            // EndIf removes one. It stops on the EndIf that closes this If, or on
                            // an Else at depth 1, and leaves line there so the for loop's
                            // increment resumes just after it. Else lines of nested Ifs are passed
                            // over because the depth there is above 1. A script without the
                            // closing EndIf runs past the end of the list and throws.
                            if (!ifTrue) // If the if is not true, find the else
                            {
                                int blocksIn = 1;
                                Dictionary<string, string> lineValues;
                                do
                                {
                                    line += 1;
                                    lineValues = GetExpressionValues(currentSkill.CurrentScript[line]);
                                    if (lineValues.ContainsKey("Control"))
                                    {
                                        if (lineValues["Control"] == "If")
                                        {
                                            blocksIn += 1;
                                        }
                                        else if (lineValues["Control"] == "EndIf")
                                        {
                                            blocksIn -= 1;
                                        }
                                    }
                                } while (blocksIn != 0 && !(blocksIn == 1 && lineValues.ContainsKey("Control") && lineValues["Control"] == "Else"));
                            }
                            break;
                        // Reached only after a true branch has run, because the false path stops
                        // on the Else line and steps past it. Skips to the matching EndIf using
                        // the same nesting count, so the else body never runs after a true branch.
                        case "Else": // Find the endif
                            int blocksIn_else = 1;
                            do
                            {
                                line += 1;
                                Dictionary<string, string> lineValues = GetExpressionValues(currentSkill.CurrentScript[line]);
                                if (lineValues.ContainsKey("Control"))
                                {
                                    if (lineValues["Control"] == "If")
                                    {
                                        blocksIn_else += 1;
                                    }
                                    else if (lineValues["Control"] == "EndIf")
                                    {
                                        blocksIn_else -= 1;
                                    }
                                }
                            } while (blocksIn_else != 0);

                            break;
                        case "Loop":
                            List<string> toRepeat = new List<string>();
                            List<int> relatedPriorities = new List<int>();
                            // Collects the body: every line after the Loop line up to, but not
                            // including, the line that closes it. Nested Loop and EndLoop lines
                            // are copied into the body and expanded later, when execution reaches
                            // them.
                            int endofLoop = line + 1;
                            int blocksInLoop = 1;
                            do
                            {
                                // The closing line is found by exact text. The do-while tests the
                                // next line before adding it and stops when the depth is back to 1
                                // and that line is exactly "Control:'EndLoop'", with no other keys
                                // or spacing. endofLoop finishes on the closing EndLoop.
                                Dictionary<string, string> loopValues = GetExpressionValues(currentSkill.CurrentScript[endofLoop]);
                                if (loopValues.ContainsKey("Control"))
                                {
                                    if (loopValues["Control"] == "Loop")
                                    {
                                        blocksInLoop += 1;
                                    }
                                    else if (loopValues["Control"] == "EndLoop")
                                    {
                                        blocksInLoop -= 1;
                                    }
                                }
                                toRepeat.Add(currentSkill.CurrentScript[endofLoop]);
                                relatedPriorities.Add(currentSkill.GeneratedScriptPriority[endofLoop]);
                                endofLoop += 1;
                            } while (blocksInLoop != 1 || currentSkill.CurrentScript[endofLoop] != "Control:'EndLoop'");

                            List<string> repeatedScript = new List<string>();
                            List<int> repeatedPriorities = new List<int>();
                            // Copies inherit the stricter of the Loop and EndLoop lines'
                            // priorities, or keep their own when it is higher. With Loop at 0,
                            // EndLoop at 2 and a body line at 1, every copy gets 2, so modifiers 0
                            // and 1 never see it.
                            int priority = Math.Max(currentSkill.GeneratedScriptPriority[line], currentSkill.GeneratedScriptPriority[endofLoop]);

                            if (line_values.ContainsKey("In")) // Loop In
                            {
                                // Each option below adds one tuple of strings. The body is then
                                // emitted once per tuple, in the order the tuples were built, with
                                // the ForEach names replaced by the tuple's values.
                                List<List<string>> possibleQuotients = new List<List<string>>();
                                if (line_values["In"] == "Party")
                                {
                                    // Living members of the user's side, written as "c" plus their
                                    // battle index. With an Iteration key each tuple also carries
                                    // a 1-based count of the members kept, so dead members leave
                                    // no gap: with c0, c2 and c3 alive the iterations are 1, 2 and
                                    // 3.
                                    int iteration = 0;
                                    for (int i = 0; i < statCalculator.Combatants.Count; i++)
                                    {
                                        if (statCalculator.Combatants[i].RightTeam == currentSkill.User.RightTeam)
                                        {
                                            if (!statCalculator.Combatants[i].IsDeadOrDying)
                                            {
                                                if (line_values.ContainsKey("Iteration"))
                                                {
                                                    iteration++;
                                                    possibleQuotients.Add(new List<string> { "c" + i, iteration.ToString() });
                                                }
                                                else
                                                {
                                                    possibleQuotients.Add(new List<string> { "c" + i });
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (line_values["In"].StartsWith("Enemies"))
                                {
                                    int iteration = 0;
                                    for (int i = 0; i < statCalculator.Combatants.Count; i++)
                                    {
                                        if (statCalculator.Combatants[i].RightTeam != currentSkill.User.RightTeam)
                                        {
                                            if (!statCalculator.Combatants[i].IsDeadOrDying)
                                            {
                                                if (line_values.ContainsKey("Iteration"))
                                                {
                                                    iteration++;
                                                    possibleQuotients.Add(new List<string> { "c" + i, iteration.ToString() });
                                                }
                                                else
                                                {
                                                    possibleQuotients.Add(new List<string> { "c" + i });
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (line_values["In"] == "Everyone")
                                {
                                    // Every combatant, including dead or dying ones, with no
                                    // iteration value.
                                    for (int i = 0; i < statCalculator.Combatants.Count; i++)
                                    {
                                        possibleQuotients.Add(new List<string> { "c" + i });
                                    }
                                }
                                else if (line_values["In"] == "AllEffects")
                                {
                                    // Builds one tuple per battle effect from the Select fields,
                                    // in the order they are listed. Name is the effect's name,
                                    // Target is "c" plus its main target's battle index, and
                                    // Number is its index in battleEffects. Without Select the
                                    // tuple is just the Number, and unknown Select words add no
                                    // field.
                                    List<Func<BattleEffect, String>> battleEffectSelect = new List<Func<BattleEffect, string>>();
                                    if (line_values.ContainsKey("Select")) // Select what parameters to use
                                    {
                                        foreach (string s in line_values["Select"].Split('|'))
                                        {
                                            switch (s)
                                            {
                                                case "Name":
                                                    battleEffectSelect.Add(bE => bE.Name);
                                                    break;
                                                case "Target":
                                                    battleEffectSelect.Add(bE => "c" + statCalculator.Combatants.IndexOf(bE.MainTarget));
                                                    break;
                                                case "Number":
                                                    battleEffectSelect.Add(bE => battleEffects.IndexOf(bE).ToString());
                                                    break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        battleEffectSelect.Add(bE => battleEffects.IndexOf(bE).ToString());
                                    }

                                    // Filters combine with AND, and the inner loop stops at the
                                    // first one that fails. With no filter keys, every battle
                                    // effect yields a tuple. The Target and Source lambdas call
                                    // GetTarget again for each effect tested.
                                    List<Func<BattleEffect, bool>> battleEffectSort = new List<Func<BattleEffect, bool>>();
                                    if (line_values.ContainsKey("Target"))
                                        battleEffectSort.Add(bE => statCalculator.GetTarget(line_values["Target"]).Equals(bE.MainTarget));
                                    if (line_values.ContainsKey("Name"))
                                        battleEffectSort.Add(bE => bE.Name == line_values["Name"]);
                                    if (line_values.ContainsKey("Tags"))
                                        battleEffectSort.Add(bE => MatchTags(line_values["Tags"], bE.Tags, '|', ' '));
                                    if (line_values.ContainsKey("Source"))
                                        battleEffectSort.Add(bE => statCalculator.GetTarget(line_values["Source"]).Equals(bE.Source));

                                    for (int i = 0; i < battleEffects.Count; i++)
                                    {
                                        bool passesSorts = true;
                                        for (int j = 0; j < battleEffectSort.Count && passesSorts; j++)
                                        {
                                            passesSorts = battleEffectSort[j](battleEffects[i]);
                                        }
                                        if (passesSorts)
                                        {
                                            possibleQuotients.Add(battleEffectSelect.Select(func => func(battleEffects[i])).ToList());
                                        }
                                    }
                                }
                                else if (line_values["In"] == "Targets")
                                {
                                    // Candidates are combatants for which the TargetExists
                                    // expression is nonzero when "$target" is replaced by their
                                    // "c" index, so this mode needs a TargetExists key.
                                    List<Func<Combatant, int, string>> combatantSelect = new List<Func<Combatant, int, string>>();
                                    if (line_values.ContainsKey("Select")) // Select what parameters to use
                                    {
                                        foreach (string s in line_values["Select"].Split('|'))
                                        {
                                            switch (s)
                                            {
                                                case "Number":
                                                    combatantSelect.Add((c, iteration) => "c" + statCalculator.Combatants.IndexOf(c));
                                                    break;
                                                case "Iteration":
                                                    combatantSelect.Add((c, iteration) => iteration.ToString());
                                                    break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        combatantSelect.Add((c, iteration) => "c" + statCalculator.Combatants.IndexOf(c));
                                    }

                                    List<Combatant> possibleTargets = new List<Combatant>();
                                    for (int c = 0; c < statCalculator.Combatants.Count; c++)
                                    {
                                        if (Calculator.EvaluateExpression(line_values["TargetExists"].Replace("$target", "c" + c), statCalculator) != 0)
                                        {
                                            possibleTargets.Add(statCalculator.Combatants[c]);
                                        }
                                    }

                                    // Sorts possible targets first
                                    if (line_values.ContainsKey("Sort"))
                                    {
                                        // Orders candidates ascending by the Sort expression
                                        // evaluated for each one. Math.Sign turns the difference
                                        // of two doubles into the -1, 0 or 1 that Comparison
                                        // expects: values 30 and 12 compare as 1, which puts the
                                        // combatant with 12 first. Each comparison evaluates the
                                        // expression twice.
                                        Comparison<Combatant> sortComparison = (Combatant c0, Combatant c1) =>
                                        Math.Sign(
                                            Calculator.EvaluateExpression(
                                                line_values["Sort"].Replace("$target", "c" + statCalculator.Combatants.IndexOf(c0)), statCalculator)
                                                    -
                                            Calculator.EvaluateExpression(
                                                line_values["Sort"].Replace("$target", "c" + statCalculator.Combatants.IndexOf(c1)), statCalculator)
                                            );

                                        possibleTargets.Sort(sortComparison);

                                    }

                                    for (int i = 0; i < possibleTargets.Count; i++)
                                    {
                                        // Iteration here is the 0-based position after sorting,
                                        // unlike Party and Enemies, where it starts at 1.
                                        possibleQuotients.Add(combatantSelect.Select(func => func(possibleTargets[i], i)).ToList());
                                    }
                                }
                                // ForEach names the placeholders, separated by '|', and pairs them
                                // with tuple entries by position. With ForEach:'$t|$n' and the
                                // tuple (c2, 1), "$t" becomes c2 and "$n" becomes 1. Replacements
                                // are applied to the text one after another, and a tuple with more
                                // entries than names throws.
                                string[] loopFind = line_values["ForEach"].Split('|');
                                foreach (List<string> replacements in possibleQuotients)
                                {
                                    for (int l = 0; l < toRepeat.Count; l++)
                                    {
                                        string repeat = toRepeat[l];
                                        for (int i = 0; i < replacements.Count; i++)
                                        {
                                            repeat = repeat.Replace(loopFind[i], replacements[i]);
                                        }
                                        repeatedScript.Add(repeat);
                                        repeatedPriorities.Add(Math.Max(priority, relatedPriorities[l]));
                                    }
                                }
                            }
                            else // Loop Iterations
                            {
                                // The cast truncates toward zero, so 2.9 runs twice, and zero or a
                                // negative count removes the loop without emitting any copy.
                                // ForEach here is a single name replaced by the 0-based pass
                                // number, so Iterations:'3' ForEach:'$i' yields copies with 0, 1
                                // and 2.
                                int iterations = (int)Calculator.EvaluateExpression(line_values["Iterations"], statCalculator);

                                for (int i = 0; i < iterations; i++)
                                {
                                    for (int j = 0; j < toRepeat.Count; j++)
                                    {
                                        if (line_values.ContainsKey("ForEach"))
                                            repeatedScript.Add(toRepeat[j].Replace(line_values["ForEach"], i.ToString()));
                                        else
                                            repeatedScript.Add(toRepeat[j]);
                                        repeatedPriorities.Add(Math.Max(priority, relatedPriorities[j]));
                                    }
                                }
                            }

                            // Removes the Loop line, the body and the EndLoop together (endofLoop
                            // - line + 1 lines) from both parallel lists, keeping their indices
                            // aligned, then inserts the expansion in their place. Stepping line
                            // back by one makes the for loop's increment land on the first
                            // expanded line, which then gets modifiers and runs like any other
                            // line.
                            currentSkill.CurrentScript.RemoveRange(line, endofLoop - line + 1);
                            currentSkill.GeneratedScriptPriority.RemoveRange(line, endofLoop - line + 1);
                            currentSkill.CurrentScript.InsertRange(line, repeatedScript);
                            currentSkill.GeneratedScriptPriority.InsertRange(line, repeatedPriorities);
                            line -= 1;
                            break;
                        case "Select":
                            // Builds a list of options, picks one at random, and writes it into
                            // every line of the block. Each option is a '|'-joined string whose
                            // parts fill the '|'-separated Replace names by position.
                            List<string> selectionList = new List<string>();
                            if (line_values["In"] == "Party")
                            {
                                for (int i = 0; i < statCalculator.Combatants.Count; i++)
                                {
                                    if (statCalculator.Combatants[i].RightTeam == currentSkill.User.RightTeam)
                                    {
                                        if (!statCalculator.Combatants[i].IsDeadOrDying)
                                        {
                                            selectionList.Add("c" + i);
                                        }
                                    }
                                }
                            }
                            else if (line_values["In"] == "Enemies")
                            {
                                for (int i = 0; i < statCalculator.Combatants.Count; i++)
                                {
                                    if (statCalculator.Combatants[i].RightTeam != currentSkill.User.RightTeam)
                                    {
                                        if (!statCalculator.Combatants[i].IsDeadOrDying)
                                        {
                                            selectionList.Add("c" + i);
                                        }
                                    }
                                }
                            }
                            else if (line_values["In"] == "Skills")
                            {
                                Combatant target = statCalculator.GetTarget(line_values["Target"]);
                                if (line_values.ContainsKey("Tags"))
                                {
                                    foreach (Skill skill in target.Character.Skills)
                                    {
                                        bool satisfies = true;
                                        List<string> splitTags = new List<string>(skill.Tags.Split(' '));
                                        foreach (string tag in line_values["Tags"].Split('|'))
                                        {
                                            if (tag.StartsWith("!"))
                                            {
                                                if (splitTags.Contains(tag.Substring(1)))
                                                {
                                                    satisfies = false;
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                if (!splitTags.Contains(tag))
                                                {
                                                    satisfies = false;
                                                    break;
                                                }
                                            }
                                        }
                                        if (satisfies) // If the skill has all the right tags
                                        {
                                            selectionList.Add(skill.Name);

                                        }
                                    }
                                }
                                else
                                {
                                    selectionList.AddRange(target.Character.Skills.Select(skill => skill.Name));
                                }
                            }
                            else if (line_values["In"] == "Effects")
                            {
                                // Offers the names of the skill effects located by the same keys
                                // an If line's EffectTag check uses.
                                List<SkillEffect> skillEffects = FindSkillEffects(battleEffects, currentSkill, line_values, statCalculator);

                                foreach (SkillEffect effect in skillEffects)
                                {

                                    selectionList.Add(effect.Name);
                                }
                            }
                            else if (line_values["In"] == "BattleEffects")
                            {
                                // Works like Loop's AllEffects, except the battle effects come
                                // from FindBattleEffects and each option's fields are joined with
                                // '|' so they split back into the Replace names.
                                // Select:'Name|Target' gives options such as "Burn|c1". The last
                                // '|' is cut off after joining.
                                List<Func<BattleEffect, String>> battleEffectSelect = new List<Func<BattleEffect, string>>();
                                if (line_values.ContainsKey("Select")) // Select what parameters to use
                                {
                                    foreach (string s in line_values["Select"].Split('|'))
                                    {
                                        switch (s)
                                        {
                                            case "Name":
                                                battleEffectSelect.Add(bE => bE.Name);
                                                break;
                                            case "Target":
                                                battleEffectSelect.Add(bE => "c" + statCalculator.Combatants.IndexOf(bE.MainTarget));
                                                break;
                                            case "Number":
                                                battleEffectSelect.Add(bE => battleEffects.IndexOf(bE).ToString());
                                                break;
                                        }
                                    }
                                }
                                else
                                {
                                    battleEffectSelect.Add(bE => battleEffects.IndexOf(bE).ToString());
                                }

                                List<BattleEffect> mainEffects = FindBattleEffects(battleEffects, dispelledEffects, currentSkill, line_values, statCalculator);
                                foreach (BattleEffect mainEffect in mainEffects)
                                {
                                    string formatted = "";
                                    foreach (Func<BattleEffect, String> sorter in battleEffectSelect)
                                    {
                                        formatted += sorter.Invoke(mainEffect) + "|";
                                    }
                                    formatted = formatted.Substring(0, formatted.Length - 1);
                                    selectionList.Add(formatted);
                                }
                            }
                            string[] find = line_values["Replace"].Split('|');
                            // Random.Next(count) picks uniformly among the options, and an empty
                            // list has no entry at index 0, so the lookup throws. The chosen
                            // option must split into at least as many parts as Replace has names.
                            string[] replace = selectionList[random.Next(selectionList.Count)].Split('|');
                            int blocksInSelect = 1;
                            Dictionary<string, string> endLine = new Dictionary<string, string>();
                            int endLinePtr = line + 1;
                            // Substitutes in place from the line after Select up to and including
                            // the EndSelect that closes it, counting nested Select blocks, so
                            // nested blocks see the outer choice too. The Select line stays in the
                            // script and execution goes on at the next line, which now holds the
                            // chosen value.
                            do
                            {
                                endLine = GetExpressionValues(currentSkill.CurrentScript[endLinePtr]);

                                if (endLine.ContainsKey("Control"))
                                {
                                    if (endLine["Control"] == "Select")
                                    {
                                        blocksInSelect += 1;
                                    }
                                    else if (endLine["Control"] == "EndSelect")
                                    {
                                        blocksInSelect -= 1;
                                    }
                                }

                                for (int i = 0; i < find.Length; i++)
                                {
                                    currentSkill.CurrentScript[endLinePtr] = currentSkill.CurrentScript[endLinePtr].Replace(find[i], replace[i]);
                                }

                                endLinePtr += 1;
                            } while (blocksInSelect != 0);
                            break;
                        case "Copy":
                            // Chooses the source skill: by Name among the Target combatant's
                            // character's skills, by Name among Skill.BaseSkills, or this skill's
                            // base skill when neither key is present. If several skills share the
                            // name, the last one in the list is used.
                            Skill selectedSkill = null;
                            if (line_values.ContainsKey("Target"))
                            {
                                Combatant targetedCombatant = statCalculator.GetTarget(line_values["Target"]);
                                foreach (Skill skill in targetedCombatant.Character.Skills)
                                {
                                    if (skill.Name == line_values["Name"])
                                    {
                                        selectedSkill = skill;
                                    }
                                }
                            }
                            else if (line_values.ContainsKey("Name"))
                            {
                                foreach (Skill skill in Skill.BaseSkills)
                                {
                                    if (skill.Name == line_values["Name"])
                                    {
                                        selectedSkill = skill;
                                    }
                                }
                            }
                            else
                            {
                                selectedSkill = currentSkill.BaseSkill;
                            }
                            // Copy the script from the selected skill
                            List<string> selectedScript = new List<string>();
                            // Part picks which script to copy: an ActiveSkills entry chosen by
                            // Number, or the Response of one skill modifier chosen by
                            // SkillEffectNumber and Number. Without Part, the main active skill's
                            // script is copied.
                            if (line_values.ContainsKey("Part"))
                            {
                                switch (line_values["Part"])
                                {
                                    case "ActiveSkill":
                                        selectedScript = selectedSkill.ActiveSkills[int.Parse(line_values["Number"])].SkillScript;
                                        break;
                                    case "SkillModifier":
                                        selectedScript = selectedSkill.SkillEffects[int.Parse(line_values["SkillEffectNumber"])].SkillModifiers[int.Parse(line_values["Number"])].Response;
                                        break;
                                }
                            }
                            else
                            {
                                selectedScript = selectedSkill.GetMainActive().SkillScript;
                            }
                            // Paste it in
                            int i0 = 0;
                            int i1 = selectedScript.Count - 1;
                            // Which part of the other skill will you be copying?
                            if (line_values.ContainsKey("Lines"))
                            {
                                if (line_values["Lines"].Contains("-"))
                                {
                                    string[] splitlines = line_values["Lines"].Split('-');
                                    i0 = int.Parse(splitlines[0]);
                                    i1 = int.Parse(splitlines[1]);
                                }
                                else
                                {
                                    i0 = int.Parse(line_values["Lines"]);
                                    i1 = i0;
                                }

                            }
                            // Paste it into the CurrentSkill
                            int offset = 0;
                            for (int i = i0; i <= i1; i++)
                            {
                                string copiedLine = selectedScript[i];
                                // Remove Tags
                                if (line_values.ContainsKey("RemoveTags"))
                                {
                                    // Builds a "* -A -B" response, so ModifyLine keeps the copied
                                    // line but drops keys A and B. RemoveTags:'Link|Thread' strips
                                    // any Link and Thread keys from each pasted line.
                                    string modifier = "*";
                                    foreach (string tag in line_values["RemoveTags"].Split('|'))
                                    {
                                        modifier += " -" + tag;
                                    }
                                    copiedLine = ModifyLine(modifier, copiedLine, null, -1);
                                }
                                // Add Tags
                                if (line_values.ContainsKey("AddTags"))
                                {
                                    // Builds a "* Key:'value'" response. The single quotes make
                                    // the value a literal that GenerateDynamicResponseKey copies
                                    // as plain text, so AddTags:'Target' AddKeys:'c1' sets Target
                                    // to c1. AddKeys pairs with AddTags by position. Without
                                    // AddKeys each key is added bare, and a value the line already
                                    // had for that key is dropped.
                                    string[] addTags = line_values["AddTags"].Split('|');
                                    string[] addKeys = null;
                                    if (line_values.ContainsKey("AddKeys"))
                                    {
                                        addKeys = line_values["AddKeys"].Split('|');
                                    }
                                    string modifier = "*";
                                    for (int j = 0; j < addTags.Length; j++)
                                    {
                                        if (addKeys == null)
                                        {
                                            modifier += " " + addTags[j];
                                        }
                                        else
                                        {
                                            modifier += " " + addTags[j] + ":'" + addKeys[j] + "'";
                                        }
                                    }

                                    copiedLine = ModifyLine(modifier, copiedLine, null, -1);
                                }
                                // Pasted lines go after the Copy line and take its priority, so
                                // the modifiers that could still reach the Copy line can reach
                                // them too. The Copy line is then removed and line stepped back,
                                // so execution resumes on the first pasted line. An empty range
                                // only deletes the Copy line.
                                currentSkill.CurrentScript.Insert(line + offset + 1, copiedLine);
                                currentSkill.GeneratedScriptPriority.Insert(line + offset + 1, currentSkill.GeneratedScriptPriority[line]);
                                offset += 1;
                            }
                            currentSkill.CurrentScript.RemoveAt(line);
                            currentSkill.GeneratedScriptPriority.RemoveAt(line);
                            line -= 1;
                            break;
                    }

                }
                else if (line_values.ContainsKey("Apply"))
                {
                    switch (line_values["Apply"])
                    {
                        case "StatDelta":
                            // The amount is evaluated, then truncated toward zero by the int cast,
                            // so -7.8 becomes -7. That truncated value is what gets linked, queued
                            // as a reaction, added to StatDeltas and animated.
                            int amt = (int)Calculator.EvaluateExpression(line_values["Amount"], statCalculator, random.Next());
                            Combatant target = statCalculator.GetTarget(line_values["Target"]);
                            if (line_values.ContainsKey("Link"))
                                PopulateLinks(line_values["Link"], "StatDelta", links, amt.ToString());
                            // Damage names the damage type for the reaction, and "PUR" is used
                            // when it is absent.
                            reactiveEffects.Add(ReactiveEffect.Delta(target, currentSkill, DamageType.GetDamageType(line_values.ContainsKey("Damage") ? line_values["Damage"] : "PUR"), line_values["Stat"], amt));
                            // StatDeltas adds up every change per combatant and stat during this
                            // calculation. NumCHPDeltas counts CHP changes so the death pass can
                            // find each combatant's last one in the threads.
                            statCalculator.StatDeltas[target][line_values["Stat"]] += amt;
                            if (line_values["Stat"] == "CHP") statCalculator.NumCHPDeltas[target]++;
                            if (!combatantLocations.Contains(target)) combatantLocations.Add(target);
                            int threadNumber = 0;
                            if (line_values.ContainsKey("Thread"))
                            {
                                // A Thread number beyond the current count adds empty threads up
                                // to it.
                                threadNumber = int.Parse(line_values["Thread"]);
                                while (threads.Count <= threadNumber) threads.Add(new List<string>());
                            }
                            // Only a CHP loss gets a Hit animation before its StatDelta command;
                            // healing and other stats get the StatDelta command alone. Both use
                            // the combatant's animation position: a first hit of -12 on c3 adds
                            // "Animate,0,Hit" and then "StatDelta,0,CHP,-12".
                            if (line_values["Stat"] == "CHP")
                            {
                                if (amt < 0) threads[threadNumber].Add("Animate," + combatantLocations.IndexOf(target) + ",Hit");
                            }
                            threads[threadNumber].Add("StatDelta," + combatantLocations.IndexOf(target) + "," + line_values["Stat"] + "," + amt);

                            // When not animating, the change goes into the status right away: onto
                            // the combatant while CombatEngine.IsActive, otherwise onto its
                            // character. When animating, the status is left alone and only
                            // StatDeltas carries the change.
                            if (!animate)
                            {
                                if (CombatEngine.IsActive) statCalculator.GetTarget(line_values["Target"]).CurrentStatus[line_values["Stat"]] += amt;
                                else statCalculator.GetTarget(line_values["Target"]).Character.CurrentStatus[line_values["Stat"]] += amt;
                            }
                            break;
                        case "Effect":
                            // Builds a new battle effect. Its base SkillEffect comes from one of
                            // three places: this skill's or a named skill's SkillEffects by
                            // Number, a NormalStatusEffects entry's main passive by Name, or the
                            // origin skill of an existing battle effect given by
                            // BaseSkillBattleEffectNumber.
                            BattleEffect battleEffect = new BattleEffect();
                            if (line_values.ContainsKey("Location") && line_values["Location"] == "Skill")
                            {
                                if (line_values["Name"] == "This")
                                {
                                    battleEffect.BaseEffect = currentSkill.BaseSkill.SkillEffects[int.Parse(line_values["Number"])];
                                }
                                else
                                {
                                    Skill expandedSkill = null;
                                    Combatant sourceCombatant;
                                    if(line_values.ContainsKey("User"))
                                        sourceCombatant = statCalculator.GetTarget(line_values["User"]);
                                    else 
                                        sourceCombatant = currentSkill.User;
                                    // The first skill with the name is used here, unlike Copy and
                                    // FindBattleEffects, which keep the last one.
                                    foreach (Skill s in sourceCombatant.Character.Skills)
                                    {
                                        if (s.Name == line_values["Name"])
                                        {
                                            expandedSkill = s;
                                            break;
                                        }
                                    }
                                    battleEffect.BaseEffect = expandedSkill.SkillEffects[int.Parse(line_values["Number"])];
                                }
                            }
                            else
                            {
                                if (line_values.ContainsKey("Location") && line_values["Location"] == "NormalStatusEffects")
                                {
                                    if (line_values.ContainsKey("Name"))
                                    {
                                        foreach (string s in SkillEffect.NormalStatusEffects.Keys)
                                        {
                                            if (s == line_values["Name"])
                                            {
                                                battleEffect.BaseEffect = SkillEffect.NormalStatusEffects[s].GetMainPassive();
                                                break;
                                            }
                                        }
                                    }
                                    // Throws when Name is missing as well as when no entry has
                                    // that name.
                                    if (battleEffect.BaseEffect == null)
                                    {
                                        throw new System.Exception("Base Skill Effect " + line_values["Name"] + " not found");
                                    }
                                }
                                else if(line_values.ContainsKey("BaseSkillBattleEffectNumber"))
                                    battleEffect.BaseEffect = battleEffects[int.Parse(line_values["BaseSkillBattleEffectNumber"])].BaseEffect.OriginSkill.SkillEffects[int.Parse(line_values["Number"])];
                            }
                            
                            battleEffect.Name = battleEffect.BaseEffect.Name;
                            battleEffect.MainTarget = statCalculator.GetTarget(line_values["Target"]);
                            if (line_values.ContainsKey("Targets"))
                            {
                                // Each extra target is added as its own one-element group.
                                foreach (string targetString in line_values["Targets"].Split(','))
                                {
                                    battleEffect.Targets.Add(new List<Combatant> { statCalculator.GetTarget(targetString) });
                                }
                            }
                            battleEffect.SourceSkill = currentSkill.BaseSkill;
                            // Duration here is an expression, seeded from the shared generator.
                            // Without it the effect gets -1.
                            if (line_values.ContainsKey("Duration"))
                                battleEffect.Duration = Calculator.EvaluateExpression(line_values["Duration"], statCalculator, random.Next());
                            else
                                battleEffect.Duration = -1;
                            battleEffect.LookupValues = new Dictionary<string, double>();
                            // Lookup values are literal "name:number" pairs separated by commas
                            // and parsed in invariant culture, such as "Power:2.5,Stacks:1". A
                            // repeated name throws from Dictionary.Add.
                            if (line_values.ContainsKey("Lookup"))
                            {
                                foreach (string lookup in line_values["Lookup"].Split(','))
                                {
                                    string[] splitLookup = lookup.Split(':');
                                    battleEffect.LookupValues.Add(splitLookup[0], double.Parse(splitLookup[1], CultureInfo.InvariantCulture));
                                }
                            }
                            List<BattleEffect> similarEffects = new List<BattleEffect>();
                            // Collects existing effects on the same main target that count as the
                            // same effect: by base effect for Skill, by tag pattern for Tags, or
                            // by Name for Name. The keys are checked in that order and only the
                            // first present one is used. The list is acted on only when Stack is
                            // also present.
                            if (line_values.ContainsKey("Similar"))
                            {
                                Dictionary<string, string> shortHandValues = CombatHelper.GetShortExpressionValues(line_values["Similar"]);
                                if (shortHandValues.ContainsKey("Skill"))
                                {
                                    foreach (BattleEffect be in battleEffects)
                                    {
                                        if (be.MainTarget == battleEffect.MainTarget && be.BaseEffect == battleEffect.BaseEffect)
                                        {
                                            similarEffects.Add(be);
                                        }
                                    }
                                }
                                else if (shortHandValues.ContainsKey("Tags"))
                                {
                                    foreach (BattleEffect be in battleEffects)
                                    {
                                        if (be.MainTarget == battleEffect.MainTarget && MatchTags(shortHandValues["Tags"], be.Tags, '|', ' '))
                                        {
                                            similarEffects.Add(be);
                                        }
                                    }
                                }
                                else if (shortHandValues.ContainsKey("Name"))
                                {
                                    foreach (BattleEffect be in battleEffects)
                                    {
                                        if (be.MainTarget == battleEffect.MainTarget && be.Name == battleEffect.Name)
                                        {
                                            similarEffects.Add(be);
                                        }
                                    }
                                }
                            }
                            int newLocation = -1;
                            // Merges each similar effect into the new one and then removes it.
                            // Each Stack key names a lookup value and gives the expression that
                            // computes its merged value. MaxDuration keeps the longer of the two
                            // durations. With several similar effects, they fold in one after
                            // another, and each merge reads the values the previous one left.
                            if (line_values.ContainsKey("Stack"))
                            {
                                Dictionary<string, string> shortHandValues = CombatHelper.GetShortExpressionValues(line_values["Stack"]);

                                foreach (BattleEffect be in similarEffects)
                                {

                                    if (line_values.ContainsKey("MaxDuration"))
                                        battleEffect.Duration = Math.Max(battleEffect.Duration, be.Duration);
                                    foreach (string lookup in shortHandValues.Keys)
                                    {
                                        if (be.LookupValues.ContainsKey(lookup))
                                        {
                                            string replacedValue = shortHandValues[lookup];
                                            // Indexed forms such as $oldEffect[Stacks] and the
                                            // Duration forms are replaced before bare $newEffect
                                            // and $oldEffect; otherwise the bare replacement would
                                            // take their prefix and leave text like 2[Stacks]. The
                                            // bare forms stand for the lookup being computed: for
                                            // Stacks with rule "$newEffect + $oldEffect", new 1
                                            // and old 2, "1 + 2" evaluates to 3.
                                            foreach (string lookup2 in shortHandValues.Keys)
                                            {
                                                replacedValue = replacedValue.Replace(
                                                    string.Format("$newEffect[{0}]", lookup2), battleEffect.LookupValues[lookup2].ToString(CultureInfo.InvariantCulture)).Replace(
                                                    string.Format("$oldEffect[{0}]", lookup2), be.LookupValues[lookup2].ToString(CultureInfo.InvariantCulture));
                                            }
                                            replacedValue = replacedValue.Replace("$newEffect[Duration]", battleEffect.Duration.ToString(CultureInfo.InvariantCulture)).Replace("$oldEffect[Duration]", be.Duration.ToString(CultureInfo.InvariantCulture));
                                            battleEffect.LookupValues[lookup] = Calculator.EvaluateExpression(
                                                replacedValue.Replace("$newEffect", battleEffect.LookupValues[lookup].ToString(CultureInfo.InvariantCulture)).Replace("$oldEffect", be.LookupValues[lookup].ToString(CultureInfo.InvariantCulture)));
                                        }
                                        else
                                        {
                                            // Every Stack key must exist on each old effect. A
                                            // missing one ends the whole calculation with this
                                            // exception.
                                            throw new System.Exception("Replaced battleEffect does not have all lookup values according to the stacking rules.");
                                        }
                                    }
                                    // newLocation ends as the index the last merged effect had
                                    // when it was removed, so the new effect takes that slot: [A,
                                    // B, C] with B similar becomes [A, new, C]. With no merge, the
                                    // new effect is appended at the end.
                                    newLocation = battleEffects.IndexOf(be);
                                    battleEffects.Remove(be);
                                }
                            }
                            battleEffect.Source = currentSkill.User;
                            battleEffect.Tags = battleEffect.BaseEffect.Tags;
                            if (newLocation == -1)
                                battleEffects.Add(battleEffect);
                            else
                                battleEffects.Insert(newLocation, battleEffect);
                            reactiveEffects.Add(ReactiveEffect.Apply(battleEffect.MainTarget, currentSkill, battleEffect));
                            // Link here uses the short form CombatHelper parses. A Number key
                            // links the new effect's index in battleEffects as a SkillNumber
                            // value. Any other key must name one of its lookup values and is
                            // linked as SkillLookup, and an unknown key throws.
                            if (line_values.ContainsKey("Link"))
                            {
                                Dictionary<string, string> shortHandValues = CombatHelper.GetShortExpressionValues(line_values["Link"]);
                                foreach (string key in shortHandValues.Keys)
                                {
                                    if (key == "Number")
                                    {
                                        PopulateLinks(shortHandValues[key], "SkillNumber", links, battleEffects.IndexOf(battleEffect).ToString());
                                    }
                                    else if (battleEffect.LookupValues.ContainsKey(key))
                                    {
                                        PopulateLinks(shortHandValues[key], "SkillLookup", links, battleEffect.LookupValues[key].ToString(CultureInfo.InvariantCulture));
                                    }
                                    else
                                    {
                                        throw new System.Exception("Replaced battleEffect does not have all lookup values according to the stacking rules.");
                                    }
                                }
                            }
                            break;
                        case "SetEffect":
                            // Finds one existing battle effect, either by Name (limited to one
                            // main target when Target is given, with "Self" meaning the user) or
                            // by its index through Number. When several effects match the name,
                            // the last one in the list is changed.
                            BattleEffect setEffect = null;
                            if (line_values.ContainsKey("Name"))
                            {
                                Combatant keyTarget = null;
                                if (line_values.ContainsKey("Target"))
                                {
                                    if (line_values["Target"] == "Self")
                                    {
                                        keyTarget = currentSkill.User;
                                    }
                                    else
                                    {
                                        keyTarget = statCalculator.GetTarget(line_values["Target"]);
                                    }
                                }
                                foreach (BattleEffect be in battleEffects)
                                {
                                    if (keyTarget == null || be.MainTarget == keyTarget)
                                    {
                                        if (line_values["Name"] == be.Name)
                                        {
                                            setEffect = be;
                                        }
                                    }
                                }
                            }
                            else if (line_values.ContainsKey("Number"))
                            {
                                setEffect = battleEffects[int.Parse(line_values["Number"])];
                            }
                            if (setEffect == null)
                                throw new System.Exception("Battle effect not found.");
                            double val = 0;
                            // Value is an expression stored under the single Lookup name, added if
                            // absent. Without Value, Lookup is read instead as literal
                            // "name:number" pairs, as in Effect. Unlike Effect, Duration here is a
                            // literal number, not an expression.
                            if (line_values.ContainsKey("Value"))
                            {
                                val = Calculator.EvaluateExpression(line_values["Value"], statCalculator, random.Next());
                                if (setEffect.LookupValues.ContainsKey(line_values["Lookup"]))
                                    setEffect.LookupValues[line_values["Lookup"]] = val;
                                else
                                    setEffect.LookupValues.Add(line_values["Lookup"], val);
                            }
                            else if (line_values.ContainsKey("Lookup"))
                            {
                                foreach (string lookup in line_values["Lookup"].Split(','))
                                {
                                    string[] splitLookup = lookup.Split(':');
                                    if (setEffect.LookupValues.ContainsKey(splitLookup[0]))
                                        setEffect.LookupValues[splitLookup[0]] = double.Parse(splitLookup[1], CultureInfo.InvariantCulture);
                                    else
                                        setEffect.LookupValues.Add(splitLookup[0], double.Parse(splitLookup[1], CultureInfo.InvariantCulture));
                                }
                            }
                            if (line_values.ContainsKey("Duration"))
                                setEffect.Duration = double.Parse(line_values["Duration"], CultureInfo.InvariantCulture);
                            // The linked EffectValue is the evaluated Value, or 0 when the line
                            // gave literal lookups instead.
                            if (line_values.ContainsKey("Link"))
                                PopulateLinks(line_values["Link"], "EffectValue", links, val.ToString(CultureInfo.InvariantCulture));
                            break;
                        case "Dispel":
                            statCalculator.CurrentCombatSkill = currentSkill;
                            // Exactly one battle effect must match; none or several throw. The
                            // effect stays in battleEffects and is only recorded in
                            // dispelledEffects, which later If, Select and Dispel lookups can
                            // filter on through Dispelled.
                            List<BattleEffect> dispelledEffectsTemp = FindBattleEffects(battleEffects, dispelledEffects, currentSkill, line_values, statCalculator);
                            if (dispelledEffectsTemp.Count == 0)
                            {
                                throw new Exception("Cannot find battle effect");
                            }
                            else if (dispelledEffectsTemp.Count == 1)
                            {
                                dispelledEffects.Add(dispelledEffectsTemp[0]);
                                reactiveEffects.Add(ReactiveEffect.Dispel(dispelledEffectsTemp[0].MainTarget, currentSkill, dispelledEffectsTemp[0]));
                            }
                            else if (dispelledEffectsTemp.Count > 1)
                            {
                                throw new Exception("Too many battle effects matching criterion");
                            }
                            break;
                    }
                }
                else if (line_values.ContainsKey("Animate"))
                {
                    int threadNumber = 0;
                    if (line_values.ContainsKey("Thread"))
                    {
                        threadNumber = int.Parse(line_values["Thread"]);
                        while (threads.Count <= threadNumber) threads.Add(new List<string>());
                    }
                    // Builds one comma-separated command: the animation name, then the animation
                    // position of each Combatants entry (registering new ones), then the
                    // Parameters as given. With c3 already at position 0, Animate:'Slash'
                    // Combatants:'c0,c3' registers c0 at 1 and gives "Slash,1,0".
                    string animation = line_values["Animate"];
                    if (line_values.ContainsKey("Combatants"))
                    {
                        string[] combatants = line_values["Combatants"].Split(',');
                        foreach (var combatantString in combatants)
                        {
                            Combatant combatant = statCalculator.GetTarget(combatantString);
                            if (!combatantLocations.Contains(combatant)) combatantLocations.Add(combatant);
                            animation += ",";
                            animation += combatantLocations.IndexOf(combatant);
                        }
                    }
                    if (line_values.ContainsKey("Parameters"))
                    {
                        string[] parameters = line_values["Parameters"].Split(',');
                        foreach (var parameter in parameters)
                        {
                            animation += "," + parameter;
                        }
                    }
                    threads[threadNumber].Add(animation);
                    if (line_values.ContainsKey("Wait"))
                    {
                        // Wait stores the index of the command just added in its own thread, so an
                        // animation placed at index 3 is followed by "Wait,3". The death pass
                        // shifts these indices when it inserts lines.
                        threads[threadNumber].Add("Wait," + (threads[threadNumber].Count - 1));
                    }
                }
            }

            // Changes Alive/Dying to Dead/Alive
            foreach (var combatant in statCalculator.Combatants)
            {
                if (!combatant.IsDeadOrDying)
                {
                    // Checks the CHP the combatant will end up with. When animating, that is
                    // current CHP plus this skill's pending deltas, since they were not written to
                    // the status. When not animating, current CHP alone already includes them.
                    if ((animate && combatant.CurrentStatus["CHP"] + statCalculator.StatDeltas[combatant]["CHP"] <= 0) || (!animate && combatant.CurrentStatus["CHP"] <= 0))
                    {
                        // Every effect on the fallen combatant is dispelled except those tagged
                        // IgnoreDeath. Then a Death effect is built from the normal status
                        // effects, with Duration -1 and empty tags.
                        foreach (BattleEffect battleEffect in battleEffects)
                        {
                            if (battleEffect.MainTarget == combatant && !battleEffect.Tags.Split(' ').Contains("IgnoreDeath"))
                            {
                                dispelledEffects.Add(battleEffect);
                                reactiveEffects.Add(ReactiveEffect.Dispel(combatant, currentSkill, battleEffect));
                            }
                        }
                        BattleEffect deathEffect = new BattleEffect
                        {
                            BaseEffect = SkillEffect.NormalStatusEffects["Death"].GetMainPassive(),
                            Duration = -1,
                            LookupValues = new Dictionary<string, double>(),
                            Tags = "",
                            Name = SkillEffect.NormalStatusEffects["Death"].GetMainPassive().Name,
                            MainTarget = combatant
                        };
                        battleEffects.Add(deathEffect);
                        reactiveEffects.Add(ReactiveEffect.Apply(deathEffect.MainTarget, currentSkill, deathEffect));
                        // The death commands go right after the combatant's last CHP StatDelta,
                        // found by counting matches until the count equals NumCHPDeltas. The comma
                        // after the index in the prefix keeps position 1 from matching 10. A
                        // combatant with no CHP change in this skill, or with no animation
                        // position, gets the Death effect but no death commands.
                        int combatantIndex = combatantLocations.IndexOf(combatant);
                        int foundCHPLines = 0;
                        for (int t = 0; t < threads.Count; t++)
                        {
                            for (int i = 0; i < threads[t].Count; i++)
                            {
                                if (threads[t][i].StartsWith("StatDelta," + combatantIndex + ",CHP"))
                                {
                                    foundCHPLines++;
                                    if (foundCHPLines == statCalculator.NumCHPDeltas[combatant])
                                    {
                                        threads[t].Insert(i + 1, "SetIdle," + combatantIndex + ",Die");
                                        threads[t].Insert(i + 2, "Play,Death");
                                        threads[t].Insert(i + 3, "SetDeath," + combatantIndex + ",true");
                                        // Wait entries hold positions within their own thread, so
                                        // the ones after the insertion point move by the three
                                        // lines just inserted. WaitTime entries also start with
                                        // "Wait", but they are excluded and left unchanged.
                                        // Substring(5) skips "Wait,". Only the thread that
                                        // received the insertion is adjusted.
                                        for (int j = i + 3; j < threads[t].Count; j++)
                                        {
                                            if (threads[t][j].StartsWith("Wait") && !threads[t][j].StartsWith("WaitTime"))
                                            {
                                                threads[t][j] = "Wait," + (int.Parse(threads[t][j].Substring(5)) + 3);
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                        // Only a non-animated calculation changes the flag. An animated one leaves
                        // IsDeadOrDying at its value from before the skill.
                        if (!animate)
                            combatant.IsDeadOrDying = true;
                    }
                }
                if (combatant.IsDeadOrDying)
                {
                    // A combatant already dead or dying whose resulting CHP is above zero is
                    // revived. Its Death effects are dispelled, and Idle and SetDeath false
                    // commands are placed after its last CHP StatDelta. One just marked dead above
                    // can't pass this test, since its CHP is still at most zero.
                    if ((animate && combatant.CurrentStatus["CHP"] + statCalculator.StatDeltas[combatant]["CHP"] > 0) || (!animate && combatant.CurrentStatus["CHP"] > 0))
                    {
                        foreach (BattleEffect battleEffect in battleEffects)
                        {
                            if (battleEffect.MainTarget == combatant && battleEffect.BaseEffect == SkillEffect.NormalStatusEffects["Death"].GetMainPassive())
                            {
                                dispelledEffects.Add(battleEffect);
                                reactiveEffects.Add(ReactiveEffect.Dispel(combatant, currentSkill, battleEffect));
                            }
                        }
                        int combatantIndex = combatantLocations.IndexOf(combatant);
                        int foundCHPLines = 0;
                        for (int t = 0; t < threads.Count; t++)
                        {
                            for (int i = 0; i < threads[t].Count; i++)
                            {
                                if (threads[t][i].StartsWith("StatDelta," + combatantIndex + ",CHP"))
                                {
                                    foundCHPLines++;
                                    if (foundCHPLines == statCalculator.NumCHPDeltas[combatant])
                                    {
                                        threads[t].Insert(i + 1, "SetIdle," + combatantIndex + ",Idle");
                                        threads[t].Insert(i + 2, "SetDeath," + combatantIndex + ",false");
                                        // j starts at i + 3, the first old line after the two
                                        // inserted ones, and each later Wait position moves by
                                        // two.
                                        for (int j = i + 3; j < threads[t].Count; j++)
                                        {
                                            if (threads[t][j].StartsWith("Wait") && !threads[t][j].StartsWith("WaitTime"))
                                            {
                                                threads[t][j] = "Wait," + (int.Parse(threads[t][j].Substring(5)) + 2);
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                        if (!animate)
                            combatant.IsDeadOrDying = false;
                    }
                }
            }
            for (int t = 0; t < threads.Count; t++)
            {
                // Every thread gets a closing End command, including empty threads created only to
                // reach a higher Thread number.
                threads[t].Add("End");
            }

            // The animation positions assigned during the run travel with the threads, so each
            // command's numbers can be mapped back to combatants.
            currentSkill.AnimationScript = new AnimationScript(threads, combatantLocations);
            currentSkill.IsCalculated = true;
            return;
        }

        // Checks whether a modifier pattern matches a line (a tags will match if present on a command, +b tags will match if present and has value of b, -a tags will match if absent)
        private static bool ModifierMatches(string modifierPattern, string scriptLine)
        {
            // The pattern and the line are parsed the same way, so their values compare as plain
            // text. Every pattern key must hold: "Apply:'StatDelta' Stat:'CHP' -Thread" matches a
            // CHP StatDelta line with no Thread key, and "-Damage:'PUR'" rejects only lines whose
            // Damage is exactly PUR.
            Dictionary<string, string> modifierValues = GetExpressionValues(modifierPattern);
            Dictionary<string, string> lineValues = GetExpressionValues(scriptLine);
            foreach (var tag in modifierValues.Keys)
            {
                if (tag[0] == '-') // If tag is of type -abc, or -abc:'...'
                {
                    if (modifierValues[tag] == "") // If no avlue
                    {
                        if (lineValues.ContainsKey(tag.Substring(1))) // Returns false if it contains the tag
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (lineValues.ContainsKey(tag.Substring(1)))
                        {
                            if (lineValues[tag.Substring(1)] == modifierValues[tag])
                            {
                                return false;
                            }
                        }
                    }
                }
                else // If it is not, it has to have the tag
                {
                    if (!lineValues.ContainsKey(tag))
                    {
                        return false;
                    }
                    else
                    {
                        if (modifierValues[tag] != "" && lineValues[tag] != modifierValues[tag])
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Modifies the line based on the modifier.
        /// </summary>
        /// <param name="response">How the line in which the response is should be modified</param>
        /// <param name="scriptLine">The original script line</param>
        /// <param name="battleEffect">The battle effect containing the response</param>
        /// <param name="battleEffectNumber">The number of the original battle effect in the battle effect list</param>
        /// <returns>The modified line</returns>
        private static string ModifyLine(string response, string scriptLine, BattleEffect battleEffect, int battleEffectNumber)
        {
            // A bare "*" response returns the line unchanged.
            if (response == "*")
            {
                return scriptLine;
            }
            else if (response[0] == '*')
            {
                // A response starting with '*' edits the line. The leading '*' and its space are
                // cut off, keys written as -Key are removed, keys in both are rewritten with the
                // computed value, other keys are kept, and new keys are appended after the
                // original ones. Line "Apply:'StatDelta' Amount:'5'" with response "* Amount:\"*
                // '*2'\"" becomes "Apply:'StatDelta' Amount:'5*2'".
                var values = GetExpressionValues(scriptLine);
                var modifications = GetModificationValues(response.Substring(2));
                var negated = new List<string>();
                var addedKeys = new List<string>();
                var addedValues = new List<string>();
                foreach (var key in modifications.Keys)
                {
                    if (key[0] == '-')
                    {
                        negated.Add(key.Substring(1));
                    }
                    else
                    {
                        addedKeys.Add(key);
                        addedValues.Add(modifications[key]);
                    }
                }

                string modifiedLine = "";
                foreach (var key in values.Keys)
                {
                    if (!negated.Contains(key))
                    {
                        if (!modifications.ContainsKey(key))
                        {
                            // A key without a value is written back bare, with no colon or quotes.
                            modifiedLine += key + (values[key] != "" ? ":'" + values[key] + "' " : " ");
                        }
                        else
                        {
                            modifiedLine += (key + (modifications[key] != "" ? ":'" + GenerateDynamicResponseKey(modifications[key], key, values, battleEffect, battleEffectNumber) + "' " : " "));
                        }
                    }
                }
                foreach (var key in modifications.Keys)
                {
                    if (!values.ContainsKey(key) && key[0] != '-')
                    {
                        modifiedLine += (key + (modifications[key] != "" ? ":'" + GenerateDynamicResponseKey(modifications[key], key, values, battleEffect, battleEffectNumber) + "' " : " "));
                    }
                }
                return modifiedLine.Trim();
            }
            else
            {
                // Any other response builds a new line from its own keys alone. A key written *Key
                // is included only if the original line has Key, and plain keys are always
                // written. On a line with Thread:'1', the response "Apply:'StatDelta' Target:'c0'
                // *Thread:\"*\"" gives "Apply:'StatDelta' Target:'c0' Thread:'1'"; on a line
                // without Thread, that key is left out.
                var values = GetExpressionValues(scriptLine);

                var modifications = GetModificationValues(response);
                string modifiedLine = "";
                foreach (var key in modifications.Keys)
                {
                    if (key.StartsWith("*"))
                    {
                        string realKey = key.Substring(1);
                        if (values.ContainsKey(realKey))
                        {
                            modifiedLine += realKey + (modifications[key] != "" ? ":'" + GenerateDynamicResponseKey(modifications[key], realKey, values, battleEffect, battleEffectNumber) + "' " : " ");
                        }
                    }
                    else
                    {
                        modifiedLine += key + (modifications[key] != "" ? ":'" + GenerateDynamicResponseKey(modifications[key], key, values, battleEffect, battleEffectNumber) + "' " : " ");
                    }
                }
                return modifiedLine.Trim();
            }
        }


        /// <summary>
        /// Generates the dynamic response key.
        /// </summary>
        /// <param name="response">The response</param>
        /// <param name="key">The key of the response</param>
        /// <param name="line">The original script line</param>
        /// <param name="battleEffect">The battle effect containing the dynamic response</param>
        /// <param name="battleEffectNumber">The index of the battle effect in the list of all battle effects</param>
        /// <returns>The value of the dynamic key</returns>
        private static string GenerateDynamicResponseKey(string response, string key, Dictionary<string, string> line, BattleEffect battleEffect, int battleEffectNumber)
        {
            var finalResponse = "";
            // Joins tokens with no separator. "*" or "* " is the line's value for the key being
            // written, "*Name" is the value of another key of the line (nothing if absent),
            // "#this" is the battle effect's number, "#Name" is the effect's GetTargetLocations
            // result, and a single-quoted run is its own text. NextMatch skips characters outside
            // any token. With Amount 5, "*Amount '+1'" yields "5+1".
            Regex regex = new Regex(@"(\*\w*|\#\w*|'[^']+') ?");
            for (Match m = regex.Match(response); m.Success; m = m.NextMatch())
            {
                if (m.Value[0] == '*')
                {
                    if (m.Length == 1 || m.Value[1] == ' ')
                    {
                        finalResponse += line[key];
                    }
                    else
                    {
                        string substring = m.Value.Substring(1).Trim();
                        if (line.ContainsKey(substring))
                        {
                            finalResponse += line[substring];
                        }
                    }
                }
                else if (m.Value[0] == '#')
                {
                    if (m.Value.Substring(1).Trim().Equals("this"))
                    {
                        finalResponse += battleEffectNumber;
                    }
                    else
                    {
                        finalResponse += battleEffect.GetTargetLocations(m.Value.Substring(1).Trim());
                    }
                }
                else
                {
                    var quoted = m.Value.Trim();
                    // The surrounding quotes, and any trailing space the match took, are removed
                    // from the literal.
                    finalResponse += quoted.Substring(1, quoted.Length - 2);
                }
            }
            return finalResponse;
        }

        private static Dictionary<string, string> GetExpressionValues(string script)
        {

            // Splits a line into keys and values: Key:'value' pairs, plus bare words that map to
            // an empty value. The character before an opening quote is dropped as the separator
            // and the character after a closing quote is skipped, so "Control:'If' Expression:'1'"
            // gives Control=If and Expression=1. Spaces inside quotes stay in the value, and a key
            // repeated on one line throws from Dictionary.Add.
            Dictionary<string, string> valueDictionary = new Dictionary<string, string>();
            int index = 0;
            bool textFunctionalType = false;
            string key = "";
            for (int i = 0; i < script.Length; i++)
            {
                switch (script[i])
                {
                    case ' ':
                        if (!textFunctionalType)
                        {
                            valueDictionary.Add(script.Substring(index, i - index), "");
                            index = i + 1;
                        }
                        break;
                    case '\'':
                        if (textFunctionalType)
                        {
                            textFunctionalType = false;
                            valueDictionary.Add(key, script.Substring(index, i - index));
                            i++;
                            index = i + 1;
                        }
                        else
                        {
                            textFunctionalType = true;
                            // The key stops one character short of the quote, which drops the
                            // colon.
                            key = script.Substring(index, i - index - 1);
                            index = i + 1;
                        }
                        break;
                }
            }
            // Text after the last separator is a final bare word. A line ending in a quoted value
            // leaves index past the end, so nothing more is added.
            if (index < script.Length)
            {
                valueDictionary.Add(script.Substring(index), "");
            }
            return valueDictionary;
        }

        private static Dictionary<string, string> GetModificationValues(string script)
        {

            // Parses a modifier response like GetExpressionValues, with two differences.
            // Single-quoted values keep their quotes, so GenerateDynamicResponseKey treats them as
            // literal text: Target:'c1' stores 'c1'. Double-quoted values are stored without their
            // quotes and may contain single quotes and spaces, so their tokens are interpreted:
            // Amount:\"* '+1'\" stores * '+1', which becomes the line's Amount followed by +1.
            Dictionary<string, string> valueDictionary = new Dictionary<string, string>();
            int index = 0;
            bool textFunctionalType = false;
            bool doubleQuoteType = false;
            string key = "";
            for (int i = 0; i < script.Length; i++)
            {
                switch (script[i])
                {
                    case ' ':
                        if (!doubleQuoteType && !textFunctionalType)
                        {
                            valueDictionary.Add(script.Substring(index, i - index), "");
                            index = i + 1;
                        }
                        break;
                    case '"':
                        if (doubleQuoteType)
                        {
                            doubleQuoteType = false;
                            valueDictionary.Add(key, script.Substring(index, i - index));
                            i++;
                            index = i + 1;
                        }
                        else
                        {
                            doubleQuoteType = true;
                            key = script.Substring(index, i - index - 1);
                            index = i + 1;
                        }
                        break;
                    case '\'':
                        if (!doubleQuoteType)
                        {
                            if (textFunctionalType)
                            {
                                textFunctionalType = false;
                                // i moves past the closing quote before the cut, so the closing
                                // quote is part of the value.
                                i++;
                                valueDictionary.Add(key, script.Substring(index, i - index));
                                index = i + 1;
                            }
                            else
                            {
                                textFunctionalType = true;
                                key = script.Substring(index, i - index - 1);
                                // index stays on the opening quote so the value starts with it.
                                index = i;
                            }
                        }
                        break;
                }
            }
            if (index < script.Length)
            {
                valueDictionary.Add(script.Substring(index), "");
            }
            return valueDictionary;
        }

        private static void ApplySkillModifier(int line, BattleEffect battleEffect, int battleEffectNumber, SkillModifier modifier, int modifierPriority, CombatSkill currentSkill, List<string> links, StatCalculator statCalculator)
        {
            // A modifier fires only when its Pattern matches the current line and each of its
            // Expressions, after dynamic substitution against that line, evaluates to nonzero. The
            // first zero stops the checks.
            if (ModifierMatches(modifier.Pattern, currentSkill.CurrentScript[line]))
            {
                bool checkSucceeds = true;
                if (modifier.Expressions.Count != 0)
                {
                    var lineValues = GetExpressionValues(currentSkill.CurrentScript[line]);
                    foreach (var expression in modifier.Expressions)
                    {
                        if (Calculator.EvaluateExpression(GenerateDynamicResponseKey(expression, string.Empty, lineValues, battleEffect, battleEffectNumber), statCalculator) == 0)
                        {
                            checkSucceeds = false;
                            break;
                        }
                    }
                }
                if (checkSucceeds)
                {
                    // The original text is kept so every response line is derived from it rather
                    // than from an earlier response line. The line and its priority are removed
                    // together, and each response line is inserted at the same spot with
                    // modifierPriority + 1, the modifier's sorted position plus one, so this
                    // modifier and earlier ones skip it. An empty Response just deletes the line.
                    string scriptLine = currentSkill.CurrentScript[line];
                    currentSkill.CurrentScript.RemoveAt(line);
                    currentSkill.GeneratedScriptPriority.RemoveAt(line);
                    for (int j = 0; j < modifier.Response.Count; j++)
                    {
                        currentSkill.CurrentScript.Insert(line + j, ModifyLine(modifier.Response[j], scriptLine, battleEffect, battleEffectNumber));
                        currentSkill.GeneratedScriptPriority.Insert(line + j, modifierPriority + 1);
                    }

                    // Prelink lets a response declare link slots by local numbers 0, 1 and so on,
                    // shared across its lines. Each new local number gets a fresh slot appended to
                    // links, with its global index kept in returnToSelf, and the Prelink key
                    // becomes a Link key holding global indices. With 3 slots already,
                    // Prelink:'Calculate-0,StatDelta-1' appends slots 3 and 4 and becomes
                    // Link:'Calculate-3,StatDelta-4'.
                    List<int> returnToSelf = new List<int>();
                    for (int j = 0; j < modifier.Response.Count; j++)
                    {
                        var modifiedValues = GetExpressionValues(currentSkill.CurrentScript[line + j]);
                        string replaceValues = "";
                        if (modifiedValues.ContainsKey("Prelink"))
                        {
                            foreach (string x in modifiedValues["Prelink"].Split(','))
                            {
                                string[] splitPrelink = x.Split('-');
                                int place = int.Parse(splitPrelink[1]);
                                for (int g = returnToSelf.Count; g <= place; g++)
                                {
                                    returnToSelf.Add(links.Count);
                                    links.Add("");
                                }
                                // The new slots sit together at the end of links, so links.Count -
                                // returnToSelf.Count is the first one's index, and adding place
                                // gives the slot for that local number.
                                replaceValues += (splitPrelink[0] + "-" + (links.Count - returnToSelf.Count + place) + ",");
                            }
                            replaceValues = replaceValues.Substring(0, replaceValues.Length - 1);
                            if (modifiedValues.ContainsKey("Link"))
                            {
                                // The double quotes let "*" bring in the line's current Link value
                                // while the quoted text appends the new pairs after a comma, so
                                // "StatDelta-1" becomes "StatDelta-1,Calculate-3".
                                currentSkill.CurrentScript[line + j] = ModifyLine("* -Prelink Link:\"* '," + replaceValues + "'\"", currentSkill.CurrentScript[line + j], battleEffect, battleEffectNumber);
                            }
                            else
                            {
                                currentSkill.CurrentScript[line + j] = ModifyLine("* -Prelink Link:'" + replaceValues + "'", currentSkill.CurrentScript[line + j], battleEffect, battleEffectNumber);
                            }
                        }
                    }


                    // Each "-Prelink-j-" reference in the response lines becomes "-Link-n-", with
                    // n the slot for j. CalculateSkill replaces that with the stored value before
                    // running each line.
                    for (int j = 0; j < returnToSelf.Count; j++)
                    {
                        string findString = "-Prelink-" + j + "-";
                        string replaceString = "-Link-" + returnToSelf[j] + "-";
                        for (int i = 0; i < modifier.Response.Count; i++)
                        {
                            currentSkill.CurrentScript[line + i] = currentSkill.CurrentScript[line + i].Replace(findString, replaceString);
                        }
                    }
                }
            }
        }


        private static void PopulateLinks(string linkPairs, string type, List<string> links, string value)
        {
            // Fills slots from comma-separated "Type-index" pairs, writing only the pairs whose
            // type names the kind of line producing the value. Called with type "StatDelta",
            // "StatDelta-4,Calculate-3" sets links[4] and leaves slot 3 for a Calculate line. An
            // index past the end of links throws.
            foreach (var linkPair in linkPairs.Split(','))
            {
                string[] splitPair = linkPair.Split('-');
                if (splitPair[0] == type)
                {
                    links[int.Parse(splitPair[1])] = value;
                }
            }
        }

        private static List<SkillEffect> FindSkillEffects(List<BattleEffect> battleEffects, CombatSkill currentSkill, Dictionary<string, string> line, StatCalculator statCalculator)
        {
            // Resolves skill effects from the same location keys Apply Effect uses, and returns an
            // empty list when none of them is present. Number may list several space-separated
            // indices, so "0 2" returns entries 0 and 2. For a named skill, every skill with that
            // name contributes. A NormalStatusEffects name that doesn't exist throws from the
            // dictionary indexer.
            List<SkillEffect> mainEffects = new List<SkillEffect>();
            if (line.ContainsKey("Location") && line["Location"] == "Skill")
            {
                if (line["Name"] == "This")
                {
                    foreach (string i in line["Number"].Split(' '))
                    {
                        mainEffects.Add(currentSkill.BaseSkill.SkillEffects[int.Parse(i)]);
                    }
                }
                else
                {
                    Combatant sourceCombatant;
                    if (line.ContainsKey("User"))
                        sourceCombatant = statCalculator.GetTarget(line["User"]);
                    else
                        sourceCombatant = currentSkill.User;
                    foreach (Skill skill in sourceCombatant.Character.Skills)
                    {
                        if (skill.Name == line["Name"])
                        {
                            foreach (string i in line["Number"].Split(' '))
                            {
                                mainEffects.Add(skill.SkillEffects[int.Parse(i)]);
                            }
                        }
                    }
                }
            }
            else if (line.ContainsKey("BaseSkillBattleEffectNumber"))
            {
                mainEffects.Add(battleEffects[int.Parse(line["BaseSkillBattleEffectNumber"])].BaseEffect.OriginSkill.SkillEffects[int.Parse(line["Number"])]);
            }
            else if (line.ContainsKey("Location") && line["Location"] == "NormalStatusEffects")
            {
                mainEffects.Add(SkillEffect.NormalStatusEffects[line["Name"]].GetMainPassive());
            }
            return mainEffects;
        }

        // Takes modifies list of battle effects with the effects matching the keys
        private static List<BattleEffect> FindBattleEffects(List<BattleEffect> battleEffects, List<BattleEffect> dispelledEffects, CombatSkill currentSkill, Dictionary<string, string> line, StatCalculator statCalculator)
        {
            // With a Target key, filters battleEffects through every condition present. Without
            // one, returns only the effect at index Number. The filters are chained Where calls
            // that run once, in ToList, and the results keep battleEffects order.
            List<BattleEffect> mainEffects = new List<BattleEffect>();
            if (line.ContainsKey("Target")) // If Target exists in Battle Effect
            {
                SkillEffect targetedEffect = null;

                // targetedEffect narrows the match to one base effect. For a named skill, User
                // must be present, and the last skill with that name among that combatant's skills
                // is used. With only Name, the normal status effect Skill of that name supplies
                // its first SkillEffect, and an unknown name leaves targetedEffect null, so no
                // base filter is added.
                if (line.ContainsKey("Location") && line["Location"] == "Skill")
                {
                    if (line["Name"] == "This")
                    {
                        targetedEffect = currentSkill.BaseSkill.SkillEffects[int.Parse(line["Number"])];
                    }
                    else
                    {
                        Skill expandedSkill = null;
                        foreach (Skill s in statCalculator.GetTarget(line["User"]).Character.Skills)
                        {
                            if (s.Name == line["Name"])
                            {
                                expandedSkill = s;
                            }
                        }
                        targetedEffect = expandedSkill.SkillEffects[int.Parse(line["Number"])];
                    }
                }
                else if (line.ContainsKey("Name"))
                {
                    foreach (Skill skill in SkillEffect.NormalStatusEffects.Values)
                    {
                        if (line["Name"] == skill.Name)
                        {
                            targetedEffect = skill.SkillEffects[0];
                        }
                    }
                }
                List<Func<BattleEffect, bool>> battleEffectSort = new List<Func<BattleEffect, bool>>();
                // Target:'TargetType' accepts any combatant for which the TargetType expression
                // evaluates to exactly 1, not just nonzero as TargetExists does elsewhere. Any
                // other Target value names a single combatant.
                if (line["Target"] == "TargetType")
                {
                    List<Combatant> possibleTargets = new List<Combatant>();
                    for (int i = 0; i < statCalculator.Combatants.Count; i++)
                    {
                        if (Calculator.EvaluateExpression(line["TargetType"].Replace("$target", "c" + i), statCalculator) == 1)
                        {
                            possibleTargets.Add(statCalculator.Combatants[i]);
                        }
                    }
                    battleEffectSort.Add(battleEffect => possibleTargets.Contains(battleEffect.MainTarget));
                }
                else
                {
                    var target = statCalculator.GetTarget(line["Target"]);
                    battleEffectSort.Add(battleEffect => battleEffect.MainTarget == target);
                }
                if (targetedEffect != null)
                    battleEffectSort.Add(battleEffect => battleEffect.BaseEffect == targetedEffect);
                // The lambda calls GetTarget for User again for each effect tested.
                if (line.ContainsKey("User"))
                    battleEffectSort.Add(battleEffect => battleEffect.Source == statCalculator.GetTarget(line["User"]));
                if (line.ContainsKey("Tags"))
                    battleEffectSort.Add(battleEffect => MatchTags(line["Tags"], battleEffect.Tags, '|', ' '));
                // Dispelled works as in an If line's HasCondition: 'false' keeps effects not yet
                // dispelled, any other value keeps only dispelled ones.
                if (line.ContainsKey("Dispelled"))
                {
                    if (line["Dispelled"] == "false")
                    {
                        battleEffectSort.Add(battleEffect => !dispelledEffects.Contains(battleEffect));
                    }
                    else
                    {
                        battleEffectSort.Add(battleEffect => dispelledEffects.Contains(battleEffect));
                    }
                }
                var queryable = battleEffects.AsEnumerable();
                foreach (Func<BattleEffect, bool> func in battleEffectSort)
                {
                    queryable = queryable.Where(func);
                }
                mainEffects = queryable.ToList();


            }
            else
            {
                mainEffects.Add(battleEffects[int.Parse(line["Number"])]);
            }

            return mainEffects;
        }
        /// <summary>
        /// Returns boolean for whether the given pattern (For example: a -b c) matches the given tags string (for example: a b c). Follows all active matched tags (ignoring negated tags) and stops.
        /// </summary>
        /// <param name="pattern">Whatever you are looking for</param>
        /// <param name="tags">The string of characters to check</param>
        /// <param name="patternSplit">Character for splitting the pattern</param>
        /// <param name="tagsSplit">Character for splitting the tags</param>
        /// <returns>Whether the tags match the pattern</returns>
        public static bool MatchTags(string pattern, string tags, char patternSplit = '|', char tagsSplit = ' ')
        {
            // Every '|' part must hold, with a '-' part holding when the tag is absent:
            // "Poison|-Boss" matches "Poison Magic" but not "Poison Boss". Tags are compared as
            // whole words after splitting, so "Fire" does not match "Fireball".
            bool matches = true;
            List<string> splitTags = new List<string>(tags.Split(tagsSplit));
            foreach (var tag in pattern.Split(patternSplit))
            {
                if (tag.StartsWith("-"))
                {
                    if (splitTags.Contains(tag.Substring(1)))
                    {
                        matches = false;
                        break;
                    }
                }
                else
                {
                    if (!splitTags.Contains(tag))
                    {
                        matches = false;
                        break;
                    }
                }
            }
            return matches;
        }
    }
}
