/*
 * Runs one turn-based battle at a time through a static singleton. StartNewCombat and its public
 * wrappers build the engine, give combatants display names, and turn skill and equipment passives
 * into permanent battle effects; the game loop then calls Update and Draw each frame. Time moves
 * in cycles: NextEvent predicts when a timed effect ends or a stat condition becomes true,
 * NextTimeEvent compares that with the turn list, and AdvanceEffects moves gauges, durations and
 * stats forward. Every change is queued as a ReactiveEffect, which GenerateSkillResponse matches
 * against response effects to start follow-up skills in priority order. HandleInput turns taps
 * into skills and targets, and RecordTurnChoice stores each choice for replay or multiplayer
 * before EndCombat hands back the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading;
using InfiniteCave.GameData;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace InfiniteCave
{
    /// <summary>
    /// Static members reach the one live instance through singleton. Those without a null check
    /// fail while no combat is running. IsActive, IsDelaying, Update, Draw and ClearCombat check
    /// for it first, and the members that call CheckSingleton throw InvalidOperationException
    /// instead.
    /// </summary>
    class CombatEngine
    {
        #region List Management
        /// <summary>
        /// Text lines gathered during the battle: skill script output when animation is off, and
        /// the names of expiring status effects from AdvanceEffects.
        /// </summary>
        private List<string> CombatLog = new List<string>();
        /// <summary>
        /// One touch box per player and per monster, in the same order as the players and monsters
        /// lists, so box i always belongs to combatant i. UpdateCombatantInputBoxes copies each
        /// combatant's bounds into its box.
        /// </summary>
        private List<InputBox> playerBoxes = new List<InputBox>();
        private List<InputBox> monsterBoxes = new List<InputBox>();
        #endregion

        #region Strings to be Drawn in the Buttons
        /// <summary>
        /// Picks the button drawn in gold while a target is chosen. boxHighlighted turns it on,
        /// highlightedBoxLeft picks the side and highlightedBox the index. Every rebuild in
        /// UpdateButtonInputBoxes turns it off again.
        /// </summary>
        private bool boxHighlighted = false;
        private bool highlightedBoxLeft = true;
        private int highlightedBox = -1;
        /// <summary>
        /// Each side's buttons are spread by BoxPositions between a start and an end point on a
        /// vertical line. The left column sits at x 3 and the right at x 692, both running from y
        /// 15 to y 300.
        /// </summary>
        private Vector2 leftBoxStart = new Vector2(3, 15);
        private Vector2 leftBoxEnd = new Vector2(3, 300);
        private List<InputBox> leftBoxes = new List<InputBox>(); // instatiated at creation
        /// <summary>
        /// Labels and disabled flags are parallel arrays. DrawButtons reads leftBoxesDisabled[i]
        /// for every label i, so whenever labels are given the flags must have at least the same
        /// length.
        /// </summary>
        private string[] leftBoxStrings;
        private bool[] leftBoxesDisabled;
        private Vector2 rightBoxStart = new Vector2(692, 15);
        private Vector2 rightBoxEnd = new Vector2(692, 300);
        private List<InputBox> rightBoxes = new List<InputBox>(); // instatiated at creation
        private string[] rightBoxStrings;
        private bool[] rightBoxesDisabled;
        #endregion
        /// <summary>
        /// Created from the combat seed in StartNewCombat. The turn list seed, the seeds of
        /// random-control AIs, the seed passed to each skill calculation and every flee roll are
        /// all drawn from this one generator. Adding, removing or reordering a draw therefore
        /// shifts every later roll.
        /// </summary>
        private Random randomSeed;
        /// <summary>
        /// When false, skills are calculated but not played: their animation script becomes
        /// CombatLog text and is dropped. Autonomous battles turn it off. Replays keep it only when
        /// the replay list is empty.
        /// </summary>
        private bool animateCombat = true;
        /// <summary>
        /// Whether players were added to the stat calculator before monsters. The constructor
        /// writes true, and StartNewCombat then stores the value the caller passed.
        /// </summary>
        private bool firstPlayer = true;
        /// <summary>
        /// Recorded choices kept per combatant, indexed by position in statCalculator.Combatants.
        /// allTurnChoices keeps the same choices in battle order. Its count is Turns, which is also
        /// the next index read from replay.
        /// </summary>
        private List<List<ReplayArtificialIntelligence.TurnChoice>> turnChoice;
        private List<ReplayArtificialIntelligence.TurnChoice> allTurnChoices;
        /// <summary>
        /// Choices to play back, read at index Turns. While replay holds more entries than have
        /// been recorded, BeginTurn plays the next entry instead of asking the player or the AI.
        /// </summary>
        private List<ReplayArtificialIntelligence.TurnChoice> replay;
        private const int MaxMonsterCount = 5;
        private static CombatEngine singleton = null;
        public bool isMultiplayer;
        /// <summary>
        /// Moves from the other side that arrived while a skill was still running. The two lists
        /// stay the same length because entries are added in pairs and RunStoredMove removes the
        /// front of both together.
        /// </summary>
        private List<int> storedSkills = new List<int>();
        private List<int?> storedTargets = new List<int?>();
        /// <summary>
        /// Live stats of every combatant. The order of its Combatants list fixes the c-index used
        /// in target expressions and the indexes stored in recorded choices. MonsterPartyCalculator
        /// holds the same combatants in a separate calculator and is read for [SPD] when an effect
        /// has UseOriginalSpeed set.
        /// </summary>
        private StatCalculator statCalculator = new StatCalculator();
        private StatCalculator MonsterPartyCalculator;
        private StatusAnimations statusAnimations;
        private TurnList turnList;
        private List<Combatant> players;
        private List<Combatant> monsters;

        /// <summary>
        /// Prediction for one response effect whose prerequisites are all OnStat checks. For each
        /// prerequisite, players holds its living targets and responseTimes the cycles until each
        /// target meets the condition. A condition already met has time 0, and one not met stays at
        /// positive infinity until a delta effect gives it a rate.
        /// </summary>
        private struct StatResponse
        {
            public int battleEffectIndex;
            public int responseEffectLocation;
            public Combatant[][] players;
            public double[][] responseTimes;
        }

        private static void CheckSingleton()
        {
            if (singleton == null)
            {
                throw new InvalidOperationException("There is no active combat at this time.");
            }
        }
        public Vector2[] RightBoxPositions()
        {
            return BoxPositions(rightBoxStrings.Length, rightBoxStart, rightBoxEnd);
        }
        public Vector2[] LeftBoxPositions()
        {
            return BoxPositions(leftBoxStrings.Length, leftBoxStart, leftBoxEnd);
        }
        /// <summary>
        /// Spaces the buttons as if at least six slots existed, padding fewer buttons with empty
        /// slots so they gather near the middle, and adds 0.01 per missing button as an extra
        /// offset. Five buttons from y 15 to 300: empties is 0.5, button 0 gets (0 + 0.25) / 4.5 +
        /// 0.01 ≈ 0.066, so y ≈ 33.7, and button 4 gets 4.25 / 4.5 + 0.01 ≈ 0.954, so y ≈ 287. A
        /// single button gets 1.25 / 2.5 + 0.05 = 0.55, so y ≈ 171.8. Six buttons land evenly from
        /// start to end.
        /// </summary>
        public Vector2[] BoxPositions(int number, Vector2 start, Vector2 end)
        {
            Vector2[] positions = new Vector2[number];
            if (number == 0)
            {
                return positions;
            }
            for (int i = 0; i < number; i++)
            {
                //5 buttons are the minimum size. This is a number of empty buttons that come before the middle button.
                float empties = (6 - number) / 2.0f;
                //The fraction used to multiply the total required distance to get the current button's distance.
                float distance = (i + empties / 2.0f) / (number + empties - 1)
                //This lags the buttons more and more as the number of filled buttons increases.
                    + .01f*(6-number);
                // Linear interpolation: a distance of 0 gives start and 1 gives end.
                positions[i] = start * (1 - distance) + end * distance;
            }
            return positions;
        }
        /// <summary>
        /// Rebuilds both button lists from scratch. The old boxes are removed from InputScreen
        /// before new ones are made, so only the new boxes stay registered. A null label array
        /// leaves that side with no boxes, and callers pass all nulls to hide the buttons. Box
        /// sizes come from buttonTexture, so labels can only be shown after CreateSelectionSprites
        /// has loaded it.
        /// </summary>
        public void UpdateButtonInputBoxes(string[] newLeftBoxStrings, bool[] newLeftBoxesDisabled,
            string[] newRightBoxStrings, bool[] newRightBoxesDisabled)
        {
            boxHighlighted = false;
            leftBoxStrings = newLeftBoxStrings;
            rightBoxStrings = newRightBoxStrings;
            leftBoxesDisabled = newLeftBoxesDisabled;
            rightBoxesDisabled = newRightBoxesDisabled;
            InputScreen.Remove(leftBoxes);
            leftBoxes = new List<InputBox>();
            if (leftBoxStrings != null)
            {
                Vector2[] newleftBoxPositions = LeftBoxPositions();
                for (int i = 0; i < leftBoxStrings.Length; i++)
                {
                    leftBoxes.Add(new InputBox(newleftBoxPositions[i].X, newleftBoxPositions[i].Y, buttonTexture.Width, buttonTexture.Height));
                }
                InputScreen.Add(leftBoxes);
            }
            InputScreen.Remove(rightBoxes);
            rightBoxes = new List<InputBox>();
            if (rightBoxStrings != null)
            {
                Vector2[] newrightBoxPositions = RightBoxPositions();
                for (int i = 0; i < rightBoxStrings.Length; i++)
                {
                    rightBoxes.Add(new InputBox(newrightBoxPositions[i].X, newrightBoxPositions[i].Y, buttonTexture.Width, buttonTexture.Height));
                }
                InputScreen.Add(rightBoxes);
            }
        }
        /// <summary>
        /// Copies each combatant's screen bounds into its touch box. The loop indexes playerBoxes
        /// and monsterBoxes by position in the combatant lists, so both must keep one box per
        /// combatant in the order the constructor built them.
        /// </summary>
        private void UpdateCombatantInputBoxes()
        {
            int i = 0;
            foreach (Combatant c in players)
            {
                UpdateCombatantBoxes(playerBoxes[i], c);
                i++;
            }
            i = 0;
            foreach (Combatant c in monsters)
            {
                UpdateCombatantBoxes(monsterBoxes[i], c);
                i++;
            }
        }
        private void UpdateCombatantBoxes(InputBox box, Combatant combatant)
        {
            box.bounds = combatant.getBounds();
        }
        /// <summary>
        /// Reads and writes the flag on the live engine. A change only affects skills that
        /// UpdateCombatEngine has not yet calculated.
        /// </summary>
        public static bool AnimateCombat
        {
            get
            {
                return singleton.animateCombat;
            }
            set
            {
                singleton.animateCombat = value;
            }
        }
        public static List<List<ReplayArtificialIntelligence.TurnChoice>> TurnChoice
        {
            get
            {
                return singleton.turnChoice;
            }
        }
        public static List<ReplayArtificialIntelligence.TurnChoice> AllTurnChoices
        {
            get
            {
                return singleton.allTurnChoices;
            }
        }
        /// <summary>
        /// Counts the recorded choices, so it needs RecordBattle to have run. BeginReplayTurn and
        /// BeginTurn also use it as the read position in replay.
        /// </summary>
        public static int Turns
        {
            get
            {
                return AllTurnChoices.Count;
            }
        }
        /// <summary>
        /// Starts empty recordings, with one list per combatant in StatCalculator.Combatants order.
        /// It must therefore run after the constructor has added everyone. Any earlier recording is
        /// discarded.
        /// </summary>
        public static void RecordBattle()
        {
            singleton.allTurnChoices = new List<ReplayArtificialIntelligence.TurnChoice>();
            singleton.turnChoice = new List<List<ReplayArtificialIntelligence.TurnChoice>>();
            for (int i = 0; i < StatCalculator.Combatants.Count; i++)
            {
                singleton.turnChoice.Add(new List<ReplayArtificialIntelligence.TurnChoice>());
            }
        }
        public static StatCalculator StatCalculator
        {
            get
            {
                return singleton.statCalculator;
            }
        }

        public static StatusAnimations StatusAnimations
        {
            get
            {
                return singleton.statusAnimations;
            }
        }

        /// <summary>
        /// Sets the calculator's current combatant first, because the cost expression is evaluated
        /// against that combatant. The cast truncates toward zero, so a cost of 3.9 becomes 3.
        /// </summary>
        public static int EvaluateCost(Combatant c, ActiveSkill skill)
        {
            singleton.statCalculator.CurrentCombatant = c;
            return (int)Calculator.EvaluateExpression(skill.Cost, singleton.statCalculator);
        }
        public static bool IsActive
        {
            get
            {
                return singleton != null;
            }
        }

        /// <summary>
        /// Looks only at whose turn the TurnList reports, not at who uses the running skill. A
        /// response skill used by a monster during a player's turn still counts as the player's
        /// turn here.
        /// </summary>
        public static bool IsPlayersTurn()
        {
            return singleton.turnList.CurrentTurn() is CombatantPlayer;
        }

        /// <summary>
        /// Returns the acting combatant's index in the calculator order, or -1 if it is not in that
        /// list.
        /// </summary>
        public static int CurrentTurnCharacter()
        {
            return singleton.statCalculator.Combatants.IndexOf(singleton.turnList.CurrentTurn());
        }
        #region Advancing Time Before Actions
        /// <summary>
        /// Predicts how many cycles may pass before something must be handled: the end of a timed
        /// effect, or the moment an OnStat response's conditions all become true under the current
        /// delta rates. The first pass gathers the predictable responses and marks each condition
        /// as already met or not. The second pass gives each condition a time from the delta
        /// effects that move its stat. The third pass takes the smallest wait and rounds it so that
        /// advancing by it lands past the threshold.
        /// </summary>
        int NextEvent()
        {
            List<StatResponse> statResponses = new List<StatResponse>();
            for (int battleIndex = 0; battleIndex < battleEffects.Count; battleIndex++)
            {
                for (int effectIndex = 0; effectIndex < battleEffects[battleIndex].BaseEffect.ResponseEffects.Count; effectIndex++)
                {
                    ResponseEffect re = battleEffects[battleIndex].BaseEffect.ResponseEffects[effectIndex];
                    //Check if this effect relates to its stats
                    bool related = true;
                    foreach (string pr in re.PreReqs)
                    {
                        bool negative = pr.StartsWith("-");
                        string rea = pr;
                        if (negative)
                        {
                            rea = rea.Substring(1);
                        }
                        if (!CombatHelper.GetExpressionValues(rea)["Reactive"].Equals("OnStat"))
                        {
                            related = false;
                        }
                    }
                    //if so, predict the stat's movement
                    if (related)
                    {
                        StatResponse sr = new StatResponse();
                        sr.battleEffectIndex = battleIndex;
                        sr.responseEffectLocation = effectIndex;
                        sr.players = new Combatant[re.PreReqs.Count][];
                        sr.responseTimes = new double[re.PreReqs.Count][];
                        for (int preReqIndex = 0; preReqIndex < re.PreReqs.Count; preReqIndex++)
                        {
                            Dictionary<string, string> preReqValues = CombatHelper.GetExpressionValues(re.PreReqs[preReqIndex]);
                            List<Combatant> targets = battleEffects[battleIndex].GetTargets(preReqValues["Target"]);
                            // Dead or dying targets are dropped. i-- keeps the next target from
                            // being skipped after a removal. If a prerequisite is left with no
                            // target, the response cannot fire and is not predicted.
                            for (int i = 0; i < targets.Count; i++)
                            {
                                if (targets[i].IsDeadOrDying)
                                {
                                    targets.RemoveAt(i);
                                    i--;
                                }
                            }
                            sr.players[preReqIndex] = new Combatant[targets.Count];
                            sr.responseTimes[preReqIndex] = new double[targets.Count];
                            if (targets.Count == 0)
                            {
                                related = false;
                                break;
                            }
                            for (int tarInd = 0; tarInd < targets.Count; tarInd++)
                            {
                                sr.players[preReqIndex][tarInd] = targets[tarInd];
                                int stat = targets[tarInd].CurrentStatus[preReqValues["Stat"]];
                                int value = int.Parse(preReqValues["Value"]);
                                // A condition that is already true gets time 0. Any other starts
                                // at positive infinity and becomes finite only if a delta effect
                                // below moves that stat for that target.
                                if (IsInequalityMet(stat, preReqValues["Inequality"], value))
                                {
                                    sr.responseTimes[preReqIndex][tarInd] = 0;
                                    continue;
                                }
                                sr.responseTimes[preReqIndex][tarInd] = double.PositiveInfinity;
                            }
                        }
                        if (related)
                        {
                            statResponses.Add(sr);
                        }
                    }
                }
            }
            // int.MaxValue means that no event has been predicted yet.
            double result = int.MaxValue;
            foreach(BattleEffect b in battleEffects)
            {
                singleton.statCalculator.CurrentBattleEffect = b;
                singleton.statCalculator.CurrentCombatant = b.MainTarget;
                // Duration
                if(b.Duration != -1)
                {
                    // Duration -1 marks a permanent effect, as for passives and equipment. Other
                    // durations count turns at a speed BSPD: with BSPD 50, a duration of 2 ends
                    // after 2 * DISCRETE_MAX_TIME / 50 cycles, which matches how AdvanceEffects
                    // subtracts BSPD * cycles / DISCRETE_MAX_TIME. An effect without a main target
                    // uses the fastest SPD among all combatants, and UseOriginalSpeed reads [SPD]
                    // from MonsterPartyCalculator instead of the live stat.
                    int BSPD = 0;
                    if(b.MainTarget == null)
                    {
                        foreach (Combatant c in statCalculator.Combatants)
                        {
                            BSPD = Math.Max(statCalculator[c,"SPD"],BSPD);
                        }
                    }
                    else if(b.BaseEffect.UseOriginalSpeed)
                    {
                        BSPD = singleton.MonsterPartyCalculator[b.MainTarget.Character, "[SPD]"];
                    }
                    else
                    {
                        BSPD = statCalculator[b.MainTarget, "SPD"];
                    }
                    // A duration already at 0 forces an event right away, so the expiry is handled
                    // before any time passes.
                    if(b.Duration == 0)
                    {
                        result = 0;
                    }
                    else
                    {
                        result = Math.Min(result, b.Duration * TurnList.DISCRETE_MAX_TIME / BSPD);
                    }
                }
                foreach (DeltaEffect de in b.BaseEffect.DeltaEffects)
                {
                    foreach (string st in de.Script)
                    {
                        // The three characters after the first one of each script line name the
                        // stat, and the text from index 6 on is its amount expression. The amount
                        // times the effect's Rate is the change per DISCRETE_MAX_TIME cycles for
                        // this target.
                        string atrName = st.Substring(1, 3);
                        singleton.statCalculator.CurrentCombatant = b.MainTarget;
                        foreach (Combatant c in b.GetTargets(de.Targets))
                        {
                            statCalculator.CurrentBattleEffect = b;
                            statCalculator.CurrentCombatant = c;
                            double rate = Calculator.EvaluateExpression(st.Substring(6), statCalculator) * Calculator.EvaluateExpression(de.Rate, statCalculator);
                            foreach (StatResponse sr in statResponses)
                            {
                                ResponseEffect re = battleEffects[sr.battleEffectIndex].BaseEffect.ResponseEffects[sr.responseEffectLocation];
                                for (int preReqIndex = 0; preReqIndex < re.PreReqs.Count; preReqIndex++)
                                {
                                    Dictionary<string, string> preReqValues = CombatHelper.GetExpressionValues(re.PreReqs[preReqIndex]);
                                    // Only prerequisites on the stat that this script changes are
                                    // updated, and only for this target, found by reference among
                                    // the prerequisite's targets.
                                    if (preReqValues["Stat"].Equals(atrName))
                                    {
                                        int playerIndex = 0;
                                        while (playerIndex < sr.players[preReqIndex].Length && !ReferenceEquals(sr.players[preReqIndex][playerIndex], c))
                                        {
                                            playerIndex++;
                                        }
                                        if (playerIndex != sr.players[preReqIndex].Length)
                                        {
                                            double time = sr.responseTimes[preReqIndex][playerIndex];
                                            // This is the first rate found for this target.
                                            // TimeUntilMet gives the wait in units of
                                            // DISCRETE_MAX_TIME: CHP 30, condition leq 0 and rate
                                            // -10 give (0 - 30) / -10 = 3, so 3 *
                                            // DISCRETE_MAX_TIME cycles. A rate that moves the stat
                                            // away from the bound gives a negative time, which the
                                            // last pass ignores.
                                            if((double.IsInfinity(time)))
                                            {
                                                double stat = c.CurrentStatus.FullStat(preReqValues["Stat"]);
                                                int value = int.Parse(preReqValues["Value"]);
                                                sr.responseTimes[preReqIndex][playerIndex] = TimeUntilMet(stat, preReqValues["Inequality"],value,rate) * TurnList.DISCRETE_MAX_TIME;
                                            }
                                            else if (time!=0)
                                            {
                                                // Another effect already moves this stat, so the
                                                // rates add up and the waits combine the way
                                                // parallel rates do: t1 * t2 / (t1 + t2). Waits of 6
                                                // and 3 units give 18 / 9 = 2. An infinite extra
                                                // wait leaves the time as it was.
                                                double stat = c.CurrentStatus.FullStat(preReqValues["Stat"]);
                                                int value = int.Parse(preReqValues["Value"]);
                                                double moreTime = TimeUntilMet(stat, preReqValues["Inequality"], value, rate) * TurnList.DISCRETE_MAX_TIME;
                                                if(!double.IsInfinity(moreTime))
                                                {
                                                    sr.responseTimes[preReqIndex][playerIndex] = time*moreTime/(time+moreTime);
                                                }
                                            }
                                            
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Each prerequisite needs at least one target meeting it, so it waits for its soonest
            // non-negative target time, and the response waits for its slowest prerequisite. Times
            // of 2 and 5 on prerequisite A and 4 on B give a wait of max(2, 4) = 4. A prerequisite
            // with only negative times sets the wait to -1, which drops the response from the
            // minimum.
            foreach (StatResponse sr in statResponses)
            {
                double preReqWait = 0;
                foreach (double[] times in sr.responseTimes)
                {
                    double preReqTime = -1;
                    foreach (double time in times)
                    {
                        if (time >= 0)
                        {
                            if (preReqTime < 0)
                            {
                                preReqTime = time;
                            }
                            else
                            {
                                preReqTime = Math.Min(preReqTime, time);
                            }
                        }
                    }
                    if (preReqTime < 0)
                    {
                        preReqWait = preReqTime;
                        break;
                    }

                    preReqWait = Math.Max(preReqWait, preReqTime);
                }
                if (preReqWait >= 0)
                {
                    result = Math.Min(result, preReqWait);
                }
            }
            // Converts to whole cycles. Positive infinity, and anything at or above int.MaxValue,
            // becomes int.MaxValue. NaN and negative infinity become 0. Any other value is
            // truncated and raised by one, so both 12.3 and 12.0 become 13, and advancing by it
            // crosses the predicted point.
            int totalTime;
            if (double.IsPositiveInfinity(result))
            {
                totalTime = int.MaxValue;
            }
            if (double.IsNaN(result) || double.IsNegativeInfinity(result))
            {
                totalTime = 0;
            }
            else if (result >= int.MaxValue)
            {
                totalTime = int.MaxValue;
            }
            else
            {
                totalTime = (int)result + 1;
            }
            
            return totalTime;
        }

        /// <summary>
        /// Returns how many DISCRETE_MAX_TIME units a stat moving at rate per unit needs to satisfy
        /// the inequality. Stats are compared as whole numbers, so less and more aim one step past
        /// the bound: stat 10, less 5 and rate -2 give (5 - 1 - 10) / -2 = 3. leq and meq aim at
        /// the bound itself. An unknown inequality name throws, while IsInequalityMet returns false
        /// for it.
        /// </summary>
        public static double TimeUntilMet(double stat, string inequality, int value, double rate)
        {
            if (inequality == "less")
            {
                return (value - 1 - stat) / rate;
            }
            else if (inequality == "leq")
            {
                return (value - stat) / rate;
            }
            else if (inequality == "meq")
            {
                return (value - stat) / rate;
            }
            else if (inequality == "more")
            {
                return (value + 1 - stat) / rate;
            }
            throw new Exception("Inequality " + inequality + " not recognized.");
        }
        /// <summary>
        /// Moves every time-based value forward by elapsedCycles: turn gauges, effect durations and
        /// stats changed by delta effects. An expired effect is only marked here, by a Dispel
        /// reactive and an entry in dispelledEffects. GenerateSkillResponse removes it from
        /// battleEffects once no response is pending, so Dispel responses can still find it.
        /// </summary>
        void AdvanceEffects(int elapsedCycles)
        {
            foreach (Combatant c in statCalculator.Combatants)
            {
                if (!c.IsDeadOrDying)
                {
                    // Each living combatant's TIM gauge grows by its SPD every cycle.
                    // UpdateCombatEngine takes DISCRETE_MAX_TIME back off when that combatant's
                    // turn ends. Dead or dying combatants stop gaining.
                    c.CurrentStatus["TIM"] += elapsedCycles * statCalculator[c, "SPD"];
                }
            }
            foreach (BattleEffect b in battleEffects)
            {
                singleton.statCalculator.CurrentBattleEffect = b;
                singleton.statCalculator.CurrentCombatant = b.MainTarget;
                // Duration
                if (b.Duration != -1)
                {
                    int BSPD = 0;
                    if(b.MainTarget == null)
                    {
                        foreach (Combatant c in statCalculator.Combatants)
                        {
                            BSPD = Math.Max(BSPD,statCalculator[c, "SPD"]);
                        }
                    } 
                    else if(b.BaseEffect.UseOriginalSpeed)
                    {
                        BSPD = singleton.MonsterPartyCalculator[b.MainTarget.Character, "[SPD]"];
                    }
                    else
                    {
                        BSPD = statCalculator[b.MainTarget, "SPD"];
                    }
                    // Counts down in turns at speed BSPD: with BSPD 50 and DISCRETE_MAX_TIME / 2
                    // cycles elapsed, the duration drops by 25. A duration that reaches 0 or below
                    // is dispelled.
                    b.Duration -= BSPD * (double)elapsedCycles / TurnList.DISCRETE_MAX_TIME;
                    if (b.Duration <= 0)
                    {
                        reactiveEffects.Add(ReactiveEffect.Dispel(b.MainTarget, null, b));
                        dispelledEffects.Add(b);
                        // Tags are space-separated. An effect tagged IgnoreStatusAnimation expires
                        // silently. Any other floats "-" plus its name over the main target and
                        // writes the same text to CombatLog.
                        if (!new List<string>(b.Tags.Split(' ')).Contains("IgnoreStatusAnimation"))
                        {
                            string statusAnimationName = "-" + b.Name;
                            statusAnimations.AddAnimation(b.MainTarget, statusAnimationName, 1f, Color.White);
                            CombatLog.Add(string.Format("{0}: {1}", b.MainTarget.Name, statusAnimationName));
                        }
                    }
                }
                // A delta effect changes each living target's stat by amount * rate *
                // elapsedCycles / DISCRETE_MAX_TIME. With amount 5, rate 2 and half of
                // DISCRETE_MAX_TIME elapsed, the stat moves by 5. Every change is queued as a
                // Delta reactive with no source skill, which OnStat responses then check.
                foreach (DeltaEffect de in b.BaseEffect.DeltaEffects)
                {
                    statCalculator.CurrentCombatant = b.MainTarget;
                    foreach (Combatant c in b.GetTargets(de.Targets))
                    {
                        if (!c.IsDeadOrDying)
                        {
                            statCalculator.CurrentCombatant = c;
                            double rate = Calculator.EvaluateExpression(de.Rate, statCalculator);
                            foreach (string st in de.Script)
                            {
                                reactiveEffects.Add(ReactiveEffect.Delta(c, null, DamageType.GetDamageType("PUR"), st.Substring(1, 3), c.CurrentStatus.AddDouble(st.Substring(1, 3), Calculator.EvaluateExpression(st.Substring(6), statCalculator) * rate * elapsedCycles / TurnList.DISCRETE_MAX_TIME)));
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #region High-Level Management
        /// <summary>
        /// The skill being targeted, calculated or animated. Null means nobody is acting. Player
        /// input, AI turns, replays, multiplayer moves and response effects all set it, and
        /// GenerateSkillResponse replaces or clears it after a skill completes.
        /// </summary>
        CombatSkill currentSkill = null;
        /// <summary>
        /// The user becomes the highlighted combatant, so the turn owner must already be
        /// highlighted. Targets are filled afterward by SetDefaultTarget or by HandleInput.
        /// </summary>
        public static void SetSkill(CombatSkill newSkill)
        {
            singleton.currentSkill = newSkill;
            singleton.currentSkill.User = singleton.highlightedCombatant;
        }
        public static CombatSkill GetSkill()
        {
            return singleton.currentSkill;
        }
        #endregion
        #region Battle Effects
        /// <summary>
        /// All active effects in the order they were added. Index 0 is the base combat effect,
        /// which StartNewCombat adds first. Response links and the response cursor refer to effects
        /// by index in this list, and this class removes entries only in GenerateSkillResponse,
        /// once no response is pending.
        /// </summary>
        List<BattleEffect> battleEffects = new List<BattleEffect>();
        /// <summary>
        /// Effects that have ended but stay in battleEffects until the responses they trigger have
        /// run.
        /// </summary>
        List<BattleEffect> dispelledEffects = new List<BattleEffect>();
        /// <summary>
        /// Events queued since the last reset, such as a turn starting or ending, a stat change, a
        /// dispel or the start of combat. GenerateSkillResponse matches response prerequisites
        /// against them. BeginTurn and the EndTurn delay replace the list with an empty one.
        /// </summary>
        List<ReactiveEffect> reactiveEffects = new List<ReactiveEffect>();
        public static List<BattleEffect> GetBattleEffects()
        {
            return singleton.battleEffects;
        }
        #endregion
        #region Attributes Data
        /// <summary>
        /// The HUD status line. Without a HUD, reads return an empty string and writes are dropped.
        /// </summary>
        private string ActionText
        {
            get
            {
                return Session.Hud != null ? Session.Hud.ActionText : string.Empty;
            }
            set
            {
                if (Session.Hud != null)
                {
                    Session.Hud.ActionText = value;
                }
            }
        }
        #endregion
        #region Events
        /// <summary>
        /// When set, EndCombat passes the ending state to it instead of running the built-in
        /// victory, loss and flee handling. The returned bool is not read.
        /// </summary>
        private Func<CombatEndingState, bool> onCombatOver;
        public static Func<CombatEndingState, bool> OnCombatOver
        {
            get
            {
                return singleton.onCombatOver;
            }
            set
            {
                singleton.onCombatOver = value;
            }
        }
        #endregion
        #region Beginning Turns
        /// <summary>
        /// Resets the reactive list and the response cursor, so events of the previous turn cannot
        /// start responses now. Replay takes precedence over who owns the turn. A player turn waits
        /// for input unless a random control effect applies, while a monster's AI choice starts at
        /// once. An AI that returns null starts nothing.
        /// </summary>
        public void BeginTurn(Combatant c)
        {
            reactiveEffects = new List<ReactiveEffect>();
            minResponsePriority = 0;
            minResponsePriorityLastEffect = -1;
            minResponsePriorityLastEffectSubEffect = -1;
            if (replay != null && replay.Count > Turns)
            {
                currentSkill = BeginReplayTurn(c);
                currentSkill.Start();
            }
            else if (c is CombatantPlayer)
            {
                ActionText = "Your Party's Turn";
                BeginPlayerTurn((CombatantPlayer)c);
            }
            else
            {
                ActionText = "Enemy Party's Turn";
                CombatSkill nextSkill = BeginMonsterTurn((CombatantMonster)c);
                if (nextSkill != null)
                {
                    currentSkill = nextSkill;
                    currentSkill.Start();
                }
            }
        }
        public static List<Combatant> Players
        {
            get
            {
                CheckSingleton();
                return singleton.players;
            }
        }
        /// <summary>
        /// A single control effect with Randomize on this player makes a seeded random AI pick and
        /// start the action, so the player gets no input this turn.
        /// </summary>
        private void BeginPlayerTurn(CombatantPlayer player)
        {
            if (player == null)
            {
                throw new ArgumentNullException("player");
            }
            highlightedCombatant = player;
            targets = null;
            player.IsTurnTaken = false;
            Dictionary<ControlEffect, BattleEffect> controlEffects = GetControlEffects(player);
            bool random = false;
            foreach (ControlEffect c in controlEffects.Keys)
            {
                if (c.Randomize)
                {
                    random = true;
                }
            }
            if (random)
            {
                RandomArtificialIntelligence r = new RandomArtificialIntelligence(randomSeed.Next());
                r.Combatant = player;
                currentSkill = r.ChooseAction();
                currentSkill.Start();
                return;
            }
            ActionText = "Choose an Action";
        }
        /// <summary>
        /// Also true for an empty player list.
        /// </summary>
        private bool ArePlayersDefeated
        {
            get
            {
                foreach (Combatant c in players)
                {
                    if (!c.IsDeadOrDying)
                    {
                        return false;
                    }
                }
                return true;
            }
        }
        /// <summary>
        /// The first living player in list order, or null when all players are dead or dying.
        /// </summary>
        private Combatant FirstPlayerTarget
        {
            get
            {
                if (ArePlayersDefeated)
                {
                    return null;
                }
                int i = 0;
                while (i < players.Count && players[i].IsDeadOrDying)
                {
                    i++;
                }
                return players[i];
            }
        }
        public static List<Combatant> Monsters
        {
            get
            {
                CheckSingleton();
                return singleton.monsters;
            }
        }
        /// <summary>
        /// Rebuilds a recorded turn from indexes. skillChoice indexes the list PossibleSkills
        /// returns for this combatant, and targetChoice indexes PossibleTargets for each target
        /// slot, so both lists must come out in the same order as when the turn was recorded. A
        /// combatant with no possible skills falls back to Skill.BaseSkills[4]. The rebuilt choice
        /// is recorded again, which moves Turns on to the next replay entry.
        /// </summary>
        public CombatSkill BeginReplayTurn(Combatant combatant)
        {
            highlightedCombatant = combatant;
            statCalculator.CurrentCombatant = combatant;
            targets = null;
            combatant.IsTurnTaken = false;
            Dictionary<ControlEffect, BattleEffect> controlEffects = GetControlEffects(combatant);
            bool random = false;
            foreach (ControlEffect c in controlEffects.Keys)
            {
                if (c.Randomize)
                {
                    random = true;
                }
            }
            if (random)
            {
                RandomArtificialIntelligence r = new RandomArtificialIntelligence(randomSeed.Next());
                r.Combatant = combatant;
                currentSkill = r.ChooseAction();
                return currentSkill;
            }
            ActionText = "Choose an Action";
            if (replay.Count < Turns)
            {
                throw new Exception("Not enough saved turns to replay combat.");
            }
            // A RandomArtificialIntelligence with seed 0 is used here only to list the possible
            // skills; it makes no random choice.
            List<Skill> skills = new RandomArtificialIntelligence(0) {Combatant = combatant}.PossibleSkills();
            Skill sk;
            if (skills.Count == 0)
            {
                sk = Skill.BaseSkills[4];
            }
            else
            {
                sk = skills[replay[Turns].skillChoice];
            }
            CombatSkill cs = new CombatSkill(sk);
            cs.User = combatant;
            // Every target slot reuses the one recorded targetChoice, because RecordTurnChoice
            // keeps only the first target's index.
            for (int i = 0; i < cs.TotalTargets(); i++)
            {
                GeneratePossibleTargets(cs.NextTargetType());
                cs.NextTarget(PossibleTargets[replay[Turns].targetChoice]);
            }
            if (turnChoice != null)
            {
                RecordTurnChoice(cs);
            }
            return cs;
            
        }
        /// <summary>
        /// Applies a move from the other side, given as the skill and target indexes that
        /// RecordTurnChoice produces. While a skill is running, the move is queued for
        /// RunStoredMove instead. A skill or target index out of range returns without acting. A
        /// null target becomes -1, which only works for a skill that needs no targets, since then
        /// the target loop never runs.
        /// </summary>
        public static void MultiplayerTurn(int skill, int? target)
        {
            if (singleton.currentSkill == null)
            {
                List<Skill> skills = new RandomArtificialIntelligence(0) { Combatant = singleton.highlightedCombatant }.PossibleSkills();
                Skill sk;
                if (skills.Count == 0)
                {
                    sk = Skill.BaseSkills[4];
                }
                else
                {
                    if (skill < 0 || skill >= skills.Count)
                    {
                        return;
                    }
                    sk = skills[skill];
                }
                CombatSkill cs = new CombatSkill(sk);
                cs.User = singleton.highlightedCombatant;
                int targ = target ?? -1;
                for (int i = 0; i < cs.TotalTargets(); i++)
                {
                    GeneratePossibleTargets(cs.NextTargetType());
                    if (targ < 0 || targ >= PossibleTargets.Count)
                    {
                        return;
                    }
                    cs.NextTarget(PossibleTargets[targ]);
                }
                if (singleton.turnChoice != null)
                {
                    singleton.RecordTurnChoice(cs);
                }
                singleton.currentSkill = cs;
                singleton.currentSkill.Start();
            }
            else
            {
                singleton.storedSkills.Add(skill);
                singleton.storedTargets.Add(target);
            }
            
        }
        public static void RunStoredMove()
        {
            // While a skill is still running, the front move waits in place, so the moves keep
            // their order and it is retried later rather than lost.
            if (singleton.storedSkills.Count > 0 && singleton.currentSkill == null)
            {
                // The front entry is removed even when MultiplayerTurn rejects it, so a bad index
                // cannot block the moves behind it.
                MultiplayerTurn(singleton.storedSkills[0], singleton.storedTargets[0]);
                singleton.storedSkills.RemoveAt(0);
                singleton.storedTargets.RemoveAt(0);
            }
        }
        /// <summary>
        /// Uses the same random-control check as a player turn and otherwise asks the monster's own
        /// AI. Choices made by the random-control AI are not recorded; the AI's own choice is
        /// recorded while recording is on.
        /// </summary>
        private CombatSkill BeginMonsterTurn(CombatantMonster monster)
        {
            highlightedCombatant = monster;
            statCalculator.CurrentCombatant = monster;
            targets = null;
            monster.IsTurnTaken = false;
            Dictionary<ControlEffect, BattleEffect> controlEffects = GetControlEffects(monster);
            bool random = false;
            foreach (ControlEffect c in controlEffects.Keys)
            {
                if (c.Randomize)
                {
                    random = true;
                }
            }
            if (random)
            {
                RandomArtificialIntelligence r = new RandomArtificialIntelligence(randomSeed.Next());
                r.Combatant = monster;
                currentSkill = r.ChooseAction();
                return currentSkill;
            }
            ActionText = "Choose an Action";
            CombatSkill skill = monster.ArtificialIntelligence.ChooseAction();
            if (skill != null && turnChoice != null)
            {
                RecordTurnChoice(skill);
            }
            return skill;
        }
        /// <summary>
        /// Stores a choice as two indexes: the skill's place in the user's possible skill list (-1
        /// if it is not there) and the first target's place among the possible targets for the
        /// first target type (-1 for a skill with no targets). Both lists are rebuilt from the
        /// current state, so a replay must reach the same state to read them back. This call
        /// overwrites the static PossibleTargets. In multiplayer, right-team choices are also sent
        /// to the other side.
        /// </summary>
        private void RecordTurnChoice(CombatSkill cs)
        {
            int skillChoice = new RandomArtificialIntelligence(0) { Combatant = cs.User }.PossibleSkills().IndexOf(cs.BaseSkill);
            CombatSkill newSkill = new CombatSkill(cs.BaseSkill);
            newSkill.User = cs.User;
            int targetChoice = -1;
            if (newSkill.TotalTargets() > 0)
            {
                GeneratePossibleTargets(newSkill.NextTargetType());
                targetChoice = PossibleTargets.IndexOf(cs.Targets[0][0]);
                newSkill.NextTarget(cs.Targets[0][0]);
            }
            // The per-combatant list is chosen by the user's position in
            // statCalculator.Combatants, the order the constructor fixed.
            turnChoice[statCalculator.Combatants.IndexOf(cs.User)].Add(new ReplayArtificialIntelligence.TurnChoice(skillChoice, targetChoice));
            allTurnChoices.Add(new ReplayArtificialIntelligence.TurnChoice(skillChoice, targetChoice));
            if (isMultiplayer && cs.User.RightTeam)
            {
                MultiplayerConnection.SendTurn(skillChoice, targetChoice == -1 ? (int?)null : targetChoice);
            }
        }
        private bool AreMonstersDefeated
        {
            get
            {
                foreach (Combatant c in monsters)
                {
                    if (!c.IsDeadOrDying)
                    {
                        return false;
                    }
                }
                return true;
            }
        }
        private Combatant FirstMonsterTarget
        {
            get
            {
                if (AreMonstersDefeated)
                {
                    return null;
                }
                int i = 0;
                while (i < monsters.Count && monsters[i].IsDeadOrDying)
                {
                    i++;
                }
                return monsters[i];
            }
        }
        #endregion
        #region Combat Data
        /// <summary>
        /// The combatant whose turn or action is in progress. SetSkill uses it as the user,
        /// DefaultTarget and MultiplayerTurn act for it, and the selection ring is drawn on it.
        /// UpdateCombatEngine sets it back to null once its turn is paid for.
        /// </summary>
        private Combatant highlightedCombatant = null;
        public static Combatant HighlightedCombatant
        {
            get
            {
                CheckSingleton();
                return singleton.highlightedCombatant;
            }
        }
        /// <summary>
        /// Copy of the running skill's current targets, refreshed every frame for drawing and
        /// button highlighting, and null between skills.
        /// </summary>
        List<Combatant> targets = null;
        public static List<Combatant> Targets
        {
            get
            {
                CheckSingleton();
                return singleton.targets;
            }
        }
        /// <summary>
        /// Shared static result of the last GeneratePossibleTargets call. IsSkillUsable,
        /// RecordTurnChoice, DefaultTarget and replay all overwrite it, so it must be read right
        /// after it is generated.
        /// </summary>
        private static List<Combatant> possibleTargets = null;
        public static List<Combatant> PossibleTargets
        {
            get
            {
                return possibleTargets;
            }
            set
            {
                possibleTargets = value;
            }
        }
        #endregion
        #region Target Selection
        /// <summary>
        /// Uses the control effects on the calculator's current combatant, so CurrentCombatant must
        /// be set to the acting combatant before calling.
        /// </summary>
        public static void GeneratePossibleTargets(string targetCriteria)
        {
            GeneratePossibleTargets(targetCriteria, GetControlEffects(StatCalculator.CurrentCombatant));
        }
        /// <summary>
        /// Filters the combatants in two steps. First, each control effect's TargetRestriction is
        /// evaluated with that effect as the current battle effect. Then targetCriteria is
        /// evaluated with no battle effect. In both, $target is replaced by c plus the candidate's
        /// index in statCalculator.Combatants, so the candidate at index 2 is tested as c2, and a
        /// result of 0 removes it.
        /// </summary>
        public static void GeneratePossibleTargets(string targetCriteria, Dictionary<ControlEffect, BattleEffect> controlEffects)
        {
            possibleTargets = singleton.statCalculator.Combatants;
            for (int i = 0; i < possibleTargets.Count; i++)
            {
                foreach (ControlEffect c in controlEffects.Keys)
                {
                    if(c.TargetRestriction!="")
                    {
                        singleton.statCalculator.CurrentBattleEffect = controlEffects[c];
                        // One failed restriction is enough: break skips the other control effects
                        // for this candidate, and i-- keeps the next candidate from being skipped
                        // after the removal.
                        if (Calculator.EvaluateExpression(c.TargetRestriction.Replace("$target", "c" + singleton.statCalculator.Combatants.IndexOf(possibleTargets[i])), singleton.statCalculator) == 0)
                        {
                            possibleTargets.RemoveAt(i);
                            i--;
                            break;
                        }
                    }
                }
            }
            for (int i = 0; i < possibleTargets.Count; i++)
            {
                singleton.statCalculator.CurrentBattleEffect = null;
                if (Calculator.EvaluateExpression(targetCriteria.Replace("$target", "c" + singleton.statCalculator.Combatants.IndexOf(possibleTargets[i])), singleton.statCalculator) == 0)
                {
                    possibleTargets.RemoveAt(i);
                    i--;
                }
            }
        }
        private void SetTargets(List<Combatant> targets)
        {
            this.targets = targets;
        }
        #region Other Target Functions
        /// <summary>
        /// Returns -1 for a combatant that is not in this battle.
        /// </summary>
        public static int GetCombatantLocation(Combatant c)
        {
            return singleton.statCalculator.Combatants.IndexOf(c);
        }
        #endregion
        #endregion
        #region Graphics Logic

        AnimatingSprite highlightForegroundSprite = new AnimatingSprite();
        AnimatingSprite highlightBackgroundSprite = new AnimatingSprite();
        AnimatingSprite primaryTargetSprite = new AnimatingSprite();
        AnimatingSprite secondaryTargetSprite = new AnimatingSprite();
        Texture2D buttonTexture;
        /// <summary>
        /// Loads the button texture and four looping selection animations. The background ring and
        /// both target rings share a 68 by 36 frame size and are centred on the combatant. The
        /// foreground sprite has its origin at x 25, y 40 of a 50 by 39 frame, which places it
        /// above the combatant's position.
        /// </summary>
        private void CreateSelectionSprites()
        {
            ContentManager contentManager = Session.ScreenManager.Game.Content;
            contentManager.Load<Texture2D>(@"Textures\Combat\TilesheetSprangles");
            #region Button Texture
            buttonTexture = contentManager.Load<Texture2D>(@"Textures\Buttons\PhoneButton");
            #endregion

            Point frameDimensions = new Point(50, 39);
            highlightForegroundSprite.FramesPerRow = 6;
            highlightForegroundSprite.FrameDimensions = frameDimensions;
            highlightForegroundSprite.AddAnimation(new Animation("Selection", 1, 4, 100, true));
            highlightForegroundSprite.PlayAnimation(0);
            highlightForegroundSprite.SourceOffset = new Vector2(frameDimensions.X / 2.0f, 40f);
            highlightForegroundSprite.Texture = contentManager.Load<Texture2D>(@"Textures\Combat\TilesheetSprangles");

            frameDimensions = new Point(68,36);
            highlightBackgroundSprite.FramesPerRow = 4;
            highlightBackgroundSprite.FrameDimensions = frameDimensions;
            highlightBackgroundSprite.AddAnimation(new Animation("Selection", 1, 4, 100, true));
            highlightBackgroundSprite.PlayAnimation(0);
            highlightBackgroundSprite.SourceOffset = new Vector2(frameDimensions.X / 2.0f, frameDimensions.Y / 2.0f);
            highlightBackgroundSprite.Texture = contentManager.Load<Texture2D>(@"Textures\Combat\CharSelectionRing");

            primaryTargetSprite.FramesPerRow = 4;
            primaryTargetSprite.FrameDimensions = frameDimensions;
            primaryTargetSprite.AddAnimation(new Animation("Selection", 1, 4, 100, true));
            primaryTargetSprite.PlayAnimation(0);
            primaryTargetSprite.SourceOffset = new Vector2(frameDimensions.X / 2.0f, frameDimensions.Y / 2.0f);
            primaryTargetSprite.Texture = contentManager.Load<Texture2D>(@"Textures\Combat\Target1SelectionRing");

            secondaryTargetSprite.FramesPerRow = 4;
            secondaryTargetSprite.FrameDimensions = frameDimensions;
            secondaryTargetSprite.AddAnimation(new Animation("Selection", 1, 4, 100, true));
            secondaryTargetSprite.PlayAnimation(0);
            secondaryTargetSprite.SourceOffset = new Vector2(frameDimensions.X / 2.0f, frameDimensions.Y / 2.0f);
            secondaryTargetSprite.Texture = contentManager.Load<Texture2D>(@"Textures\Combat\Target2SelectionRing");
        }
        /// <summary>
        /// Depth is 1 - y / viewport height, so combatants lower on the screen are drawn in front.
        /// The background ring uses y - 1 and the foreground y + 1, placing them just behind and
        /// just in front of a combatant at the same y. The first target gets the primary ring and
        /// the others the secondary one. Monster targets also show their name and HP clamped to
        /// 0..MHP, so CHP -5 of 40 shows as 0/40.
        /// </summary>
        private void DrawSelectionSprites(GameTime gameTime)
        {
            SpriteBatch spriteBatch = Session.ScreenManager.SpriteBatch;
            Viewport viewport = Session.ScreenManager.GraphicsDevice.Viewport;
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            highlightForegroundSprite.UpdateAnimation(elapsedTime);
            highlightBackgroundSprite.UpdateAnimation(elapsedTime);
            primaryTargetSprite.UpdateAnimation(elapsedTime);
            secondaryTargetSprite.UpdateAnimation(elapsedTime);
            if (highlightedCombatant != null)
            {
                highlightBackgroundSprite.Draw(spriteBatch, highlightedCombatant.Position, 1 - (highlightedCombatant.Position.Y - 1) / viewport.Height);
                highlightForegroundSprite.Draw(spriteBatch, highlightedCombatant.Position, 1 - (highlightedCombatant.Position.Y + 1) / viewport.Height);
            }
            if (targets != null)
            {
                primaryTargetSprite.Draw(spriteBatch, targets[0].Position, 1 - (targets[0].Position.Y - 1) / viewport.Height);
                if (targets[0].Character is Monster)
                {
                    Fonts.DrawBorderedCenteredText(spriteBatch, Fonts.DamageFont, targets[0].Name + "\n" + Math.Min(Math.Max(targets[0].CurrentStatus["CHP"], 0), targets[0].CurrentStatus["MHP"]) + "/" + targets[0].CurrentStatus["MHP"], targets[0].Position + new Vector2(0f, 12f), Color.White, 0.1f, 111, 692);
                }
                foreach (Combatant c in targets.GetRange(1, targets.Count - 1))
                {
                    if (!c.IsDeadOrDying)
                    {
                        secondaryTargetSprite.Draw(spriteBatch, c.Position, 1 - (c.Position.Y - 1) / viewport.Height);
                        if (c.Character is Monster)
                        {
                            Fonts.DrawBorderedCenteredText(spriteBatch, Fonts.DamageFont, c.Name + "\n" + Math.Min(Math.Max(c.CurrentStatus["CHP"], 0), c.CurrentStatus["MHP"]) + "/" + c.CurrentStatus["MHP"], c.Position + new Vector2(0f, 12f), Color.White, 0.1f, 111, 692);
                        }
                    }
                }
            }
            // Every possible target not yet chosen also gets the secondary ring, so the player
            // sees all the options.
            if (PossibleActionTargets != null)
            {
                foreach (Combatant c in PossibleActionTargets)
                {
                    if (!targets.Contains(c))
                    {
                        secondaryTargetSprite.Draw(spriteBatch, c.Position, 1 - (c.Position.Y - 1) / viewport.Height);
                    }
                }
            }
        }
        #endregion
        #region Turn Delaying
        public static bool IsDelaying
        {
            get
            {
                return singleton != null && singleton.delayType != DelayType.NoDelay;
            }
        }
        /// <summary>
        /// Each state other than NoDelay holds the battle for the milliseconds listed in totalDelay
        /// before UpdateDelay acts on it.
        /// </summary>
        private enum DelayType
        {
            NoDelay,
            StartCombat,
            EndTurn,
            FleeAttempt,
            FleeSuccessful
        }
        DelayType delayType = DelayType.NoDelay;
        /// <summary>
        /// Pause lengths in milliseconds. NoDelay has no entry, and UpdateDelay never looks it up.
        /// </summary>
        Dictionary<DelayType, int> totalDelay = new Dictionary<DelayType, int>()
        {
            {DelayType.StartCombat, 1000},
            {DelayType.EndTurn, 200},
            {DelayType.FleeAttempt, 700},
            {DelayType.FleeSuccessful, 1000}
        };
        int currentDelay = 0;
        int fleeThreshold = 0;
        /// <summary>
        /// Adds the frame's milliseconds and acts only once the full pause for the current state
        /// has passed. The counter then restarts from 0, so any excess time is dropped.
        /// </summary>
        private void UpdateDelay(int elapsedMilliseconds)
        {
            if (delayType != DelayType.NoDelay)
            {
                currentDelay += elapsedMilliseconds;
                if (currentDelay < totalDelay[delayType])
                {
                    return;
                }
                currentDelay = 0;
                switch (delayType)
                {
                    case DelayType.StartCombat:
                        delayType = DelayType.NoDelay;
                        return;
                    // After 200 ms, the response cursor is reset and time steps to the next event.
                    // If that leaves no skill and nobody highlighted, the state stays EndTurn, and
                    // time steps again after another 200 ms.
                    case DelayType.EndTurn:
                        reactiveEffects = new List<ReactiveEffect>();
                        minResponsePriority = 0;
                        minResponsePriorityLastEffect = -1;
                        NextTimeEvent();
                        if (currentSkill == null && highlightedCombatant == null)
                        {
                            delayType = DelayType.EndTurn;
                            return;
                        }
                        delayType = DelayType.NoDelay;
                        return;
                    // A threshold of 0 or less never rolls and just reports that the fight cannot
                    // be escaped. A success switches to FleeSuccessful, which waits another 1000
                    // ms before ending the battle. A failure ends the delay and lets the running
                    // flee skill finish.
                    case DelayType.FleeAttempt:
                        if (fleeThreshold <= 0)
                        {
                            delayType = DelayType.NoDelay;
                            ActionText = "This Fight Cannot Be Escaped...";
                            return;
                        }
                        if (CalculateFleeAttempt())
                        {
                            delayType = DelayType.FleeSuccessful;
                            ActionText = "Your Party Has Fled!";
                            StatusAnimations.AddAnimation(highlightedCombatant, "Escaped!", 1f, Color.White);
                            return;
                        }
                        delayType = DelayType.NoDelay;
                        ActionText = "Your Party Failed to Escape!";
                        StatusAnimations.AddAnimation(highlightedCombatant, "Escape Failed...", 1f, Color.White);
                        return;
                    // EndCombat clears the singleton. The assignment after it changes only this
                    // instance.
                    case DelayType.FleeSuccessful:
                        EndCombat(CombatEndingState.Fled);
                        delayType = DelayType.NoDelay;
                        return;
                    default:
                        return;
                }
            }
        }
        #endregion
        #region High-Level Functions
        /// <summary>
        /// Advances time to whichever comes first, the next predicted effect event or the next
        /// turn. An effect event runs the responses it causes. A turn first runs OnTurn responses
        /// and, if none fires, starts the turn itself.
        /// </summary>
        public void NextTimeEvent()
        {
            int elapsedCycles = singleton.NextEvent();
            // The value from turnList.Update is used as the cycles to the next turn: it is passed
            // to AdvanceEffects when the turn comes first. A tie goes to the turn.
            int turnEventCycles = singleton.turnList.Update(singleton.statCalculator, singleton.statCalculator.Combatants);
            if (elapsedCycles < turnEventCycles)
            {
                singleton.AdvanceEffects(elapsedCycles);
                bool dispelledHappened = dispelledEffects.Count != 0;
                singleton.statCalculator.RecalculateStats(true);
                GenerateSkillResponse();
                if (dispelledHappened || currentSkill != null)
                {
                    return;
                }
                // If the predicted wait caused neither a dispel nor a response, one more cycle is
                // advanced to cover rounding. If that also yields nothing, the prediction and the
                // effects disagree, and an exception is thrown.
                singleton.AdvanceEffects(1);
                bool dispelledHappenedButLess = dispelledEffects.Count != 0;
                singleton.statCalculator.RecalculateStats(true);
                GenerateSkillResponse();
                if (dispelledHappenedButLess || currentSkill != null)
                {
                    return;
                }
                throw new Exception("Waiting for next event did not produce event, nor did waiting 1 more after");
            }
            singleton.AdvanceEffects(turnEventCycles);
            singleton.statCalculator.RecalculateStats(true);
            // The OnTurn reactive is queued before responses are checked, so OnTurn responses run
            // before the combatant acts. BeginTurn runs only when no response fired.
            reactiveEffects.Add(ReactiveEffect.OnTurn(turnList.CurrentTurn()));
            turnList.CurrentTurn().IsTurnTaken = false;
            GenerateSkillResponse();
            if (currentSkill == null)
            {
                BeginTurn(turnList.CurrentTurn());
            }
        }
        /// <summary>
        /// Wraps each party member in a new CombatantPlayer, in party order.
        /// </summary>
        private static List<Combatant> GenerateCombatantsFromParty()
        {
            List<Combatant> combatants = new List<Combatant>();
            foreach (Player player in Session.Party.Players)
            {
                combatants.Add(new CombatantPlayer(player));
            }
            return combatants;
        }
        /// <summary>
        /// Builds a random monster group from the table and starts a party battle against it. Every
        /// roll here comes from monsterSeed, including each monster's own seed, so the same seed
        /// and table always give the same group.
        /// </summary>
        public static void StartNewCombat(RandomCombat randomCombat, int monsterSeed, int combatSeed)
        {
            if (randomCombat == null)
            {
                throw new ArgumentNullException("randomCombat");
            }
            Random generator = new Random(monsterSeed);
            int count = randomCombat.MonsterCountRange.GenerateValue(generator);
            int weightSum = 0;
            foreach (WeightedContentEntry<Monster> entry in randomCombat.Entries)
            {
                weightSum += entry.Weight;
            }
            List<CombatantMonster> monsterPool = new List<CombatantMonster>();
            for (int i = 0; i < count; i++)
            {
                // Weighted pick: with weights 3 and 1 the sum is 4, so rolls 0 to 2 pick the first
                // entry and a roll of 3 picks the second.
                int index = generator.Next(weightSum);
                foreach (WeightedContentEntry<Monster> entry in randomCombat.Entries)
                {
                    if (index < entry.Weight)
                    {
                        monsterPool.Add(new CombatantMonster(entry.Content, generator.Next()));
                        break;
                    }
                    index -= entry.Weight;
                }
            }
            List<Combatant> monsters = new List<Combatant>();
            // Draws from the pool in random order, at most MaxMonsterCount monsters.
            while(monsterPool.Count > 0 && monsters.Count < MaxMonsterCount)
            {
                int index = generator.Next(monsterPool.Count);
                monsters.Add(monsterPool[index]);
                monsterPool.RemoveAt(index);
            }
            // The party fills the players slot, and firstPlayer true puts its members first in the
            // calculator order.
            StartNewCombat(GenerateCombatantsFromParty(), monsters, randomCombat.FleeProbability, combatSeed, null, true);
            singleton.UpdateCombatantInputBoxes();
            InfiniteCaveGame.HideAd();
        }

        /// <summary>
        /// Builds two monster teams from the same table. monsterSeed only provides each team's
        /// seed. Inside GenerateRandomMonsters the count, the picks and the draw order come from
        /// Session.Random.
        /// </summary>
        public static void StartAutonomousCombat(RandomCombat randomCombat, int monsterSeed, int randomSeed)
        {
            if (randomCombat == null)
            {
                throw new ArgumentNullException("randomCombat");
            }
            Random rand = new Random(monsterSeed);
            StartAutonomousCombat(GenerateRandomMonsters(randomCombat, rand.Next()), GenerateRandomMonsters(randomCombat, rand.Next()), randomCombat.FleeProbability, randomSeed);
        }

        /// <summary>
        /// RightTeam marks the side a combatant fights on; RecordTurnChoice and HandleInput read
        /// it. The right team fills the players slot. Animation is turned off only after setup, so
        /// all later skills are calculated without being played.
        /// </summary>
        public static void StartAutonomousCombat(List<Combatant> rightTeam, List<Combatant> leftTeam, int fleeProbability, int randomSeed)
        {
            rightTeam.ForEach(c => c.RightTeam = true);
            leftTeam.ForEach(c => c.RightTeam = false);
            StartNewCombat(rightTeam, leftTeam, fleeProbability, randomSeed, null, true);
            singleton.animateCombat = false;
            singleton.UpdateCombatantInputBoxes();
            InfiniteCaveGame.HideAd();
        }

        /// <summary>
        /// A non-empty replay turns animation off for the whole battle, including any turns played
        /// after the replay runs out.
        /// </summary>
        public static void StartReplayCombat(List<Combatant> rightTeam, List<Combatant> leftTeam, int fleeProbability, int randomSeed, List<ReplayArtificialIntelligence.TurnChoice> replay, bool firstPlayer)
        {
            rightTeam.ForEach(c => c.RightTeam = true);
            leftTeam.ForEach(c => c.RightTeam = false);
            StartNewCombat(rightTeam, leftTeam, fleeProbability, randomSeed, replay, firstPlayer);
            singleton.animateCombat = (replay.Count == 0);
            singleton.UpdateCombatantInputBoxes();
            InfiniteCaveGame.HideAd();            
        }

        public static void StartMultiplayerCombat(List<Combatant> rightTeam, List<Combatant> leftTeam, int fleeProbability, int randomSeed, List<ReplayArtificialIntelligence.TurnChoice> replay, bool firstPlayer)
        {
            StartReplayCombat(rightTeam, leftTeam, fleeProbability, randomSeed, replay, firstPlayer);
            singleton.isMultiplayer = true;
        }

        /// <summary>
        /// Unlike the seeded group in StartNewCombat, only each monster's own seed comes from
        /// monsterSeed. The count, the weighted picks and the order are drawn from Session.Random.
        /// </summary>
        private static List<Combatant> GenerateRandomMonsters(RandomCombat randomCombat, int monsterSeed)
        {
            int count = randomCombat.MonsterCountRange.GenerateValue(Session.Random);
            int weightSum = 0;
            foreach (WeightedContentEntry<Monster> entry in randomCombat.Entries)
            {
                weightSum += entry.Weight;
            }
            List<CombatantMonster> monsterPool = new List<CombatantMonster>();
            Random generator = new Random(monsterSeed);
            for (int i = 0; i < count; i++)
            {
                int index = Session.Random.Next(weightSum);
                foreach (WeightedContentEntry<Monster> entry in randomCombat.Entries)
                {
                    if (index < entry.Weight)
                    {
                        monsterPool.Add(new CombatantMonster(entry.Content, generator.Next()));
                        break;
                    }
                    index -= entry.Weight;
                }
            }
            List<Combatant> monsters = new List<Combatant>();
            // Draws from the pool in random order and keeps at most MaxMonsterCount monsters.
            while (monsterPool.Count > 0 && monsters.Count < MaxMonsterCount)
            {
                int index = Session.Random.Next(monsterPool.Count);
                monsters.Add(monsterPool[index]);
                monsterPool.RemoveAt(index);
            }
            return monsters;

        }
        /// <summary>
        /// Sets up the singleton, recording, effects, names, the turn list and the opening
        /// responses. Throws while another battle is active, so ClearCombat must have run since the
        /// last one.
        /// </summary>
        private static void StartNewCombat(List<Combatant> players, List<Combatant> monsters, int fleeThreshold, int randomSeed, List<ReplayArtificialIntelligence.TurnChoice> replay, bool firstPlayer)
        {
            if (singleton != null)
            {
                throw new InvalidOperationException("There can only be one combat at a time.");
            }
            singleton = new CombatEngine(players, monsters, fleeThreshold, firstPlayer);
            singleton.replay = replay;
            singleton.randomSeed = new Random(randomSeed);
            singleton.firstPlayer = firstPlayer;
            CombatEngine.RecordBattle();
            // Added before any passive, so the base combat effect is always index 0 in
            // battleEffects.
            singleton.battleEffects.Add(BattleEffect.BaseCombatEffect);
            Dictionary<string, List<Combatant>> nameList = new Dictionary<string, List<Combatant>>();
            // A second calculator over the same combatants, recalculated once at the start.
            // Effects with UseOriginalSpeed read [SPD] from it.
            singleton.MonsterPartyCalculator = new StatCalculator();
            players.ForEach(m => singleton.MonsterPartyCalculator.AddCombatant(m));
            monsters.ForEach(m => singleton.MonsterPartyCalculator.AddCombatant(m));
            singleton.MonsterPartyCalculator.RecalculateStats(false);
            //Default Names
            foreach (Combatant c in singleton.statCalculator.Combatants)
            {
                // Names that repeat get letters in calculator order. The first keeps the bare name
                // until a second appears, then becomes "X A", and later ones become "X B", "X C"
                // and so on. The names are shared by both teams.
                if (nameList.ContainsKey(c.Character.Name))
                {
                    if (nameList[c.Character.Name].Count == 1)
                    {
                        nameList[c.Character.Name][0].Name += " A";
                    }
                    c.Name = c.Character.Name + " " + (char)('A' + nameList[c.Character.Name].Count);
                    nameList[c.Character.Name].Add(c);
                }
                else
                {
                    nameList.Add(c.Character.Name, new List<Combatant> { c });
                    c.Name = c.Character.Name;
                }
                // Each skill with a main passive becomes a permanent effect (Duration -1) whose
                // source, main target and only target is its owner.
                foreach (Skill s in c.Character.Skills)
                {
                    if (s.MainPassive != -1)
                    {
                        BattleEffect be = new BattleEffect()
                        {
                            BaseEffect = s.GetMainPassive(),
                            Duration = -1,
                            LookupValues = new Dictionary<string, double>(),
                            MainTarget = c,
                            Source = c,
                            SourceSkill = s,
                            Name = s.GetMainPassive().Name,
                            Tags = s.GetMainPassive().Tags,
                            Targets = new List<List<Combatant>>() {
                                new List<Combatant>() { c }
                            }
                        };
                        singleton.battleEffects.Add(be);
                    }
                }
            }
            //Shortened Names
            foreach (Combatant c in singleton.statCalculator.Combatants)
            {
                // Only monsters get a ShortName here. A name wider than 95 * 1.25 = 118.75 pixels
                // in the button font is shortened in up to three steps, each tried only while the
                // result is still too wide: short race name plus class display name, then race
                // name plus the type's short name, then short race name plus short name. The
                // letter from the default names is kept when more than one monster shares that
                // name.
                float nbnScale = 1.25f;
                if (c is CombatantMonster)
                {
                    int monsterCount = nameList[c.Character.Name].Count;
                    char index = (char)('A' + nameList[c.Character.Name].IndexOf(c));
                    c.ShortName = c.Name;
                    if (Fonts.ButtonNamesFont.MeasureString(c.ShortName).X > 95 * nbnScale)
                    {
                        StringBuilder name = new StringBuilder();
                        Monster m = c.Character as Monster;
                        if (!string.IsNullOrEmpty(m.Type.ShortRaceNames[m.Race]))
                        {
                            name.Append(m.Type.ShortRaceNames[m.Race]);
                            name.Append(' ');
                        }
                        name.Append(m.Type.ClassDisplayName);
                        if (monsterCount > 1)
                        {
                            name.Append(' ');
                            name.Append(index);
                        }
                        c.ShortName = name.ToString();
                    }
                    if (Fonts.ButtonNamesFont.MeasureString(c.ShortName).X > 95 * nbnScale)
                    {
                        StringBuilder name = new StringBuilder();
                        Monster m = c.Character as Monster;
                        name.Append(m.Type.RaceNames[m.Race]);
                        name.Append(' ');
                        name.Append(m.Type.ShortName);
                        if (monsterCount > 1)
                        {
                            name.Append(' ');
                            name.Append(index);
                        }
                        c.ShortName = name.ToString();
                    }
                    if (Fonts.ButtonNamesFont.MeasureString(c.ShortName).X > 95 * nbnScale)
                    {
                        StringBuilder name = new StringBuilder();
                        Monster m = c.Character as Monster;
                        if (!string.IsNullOrEmpty(m.Type.ShortRaceNames[m.Race]))
                        {
                            name.Append(m.Type.ShortRaceNames[m.Race]);
                            name.Append(' ');
                        }
                        name.Append(m.Type.ShortName);
                        if (monsterCount > 1)
                        {
                            name.Append(' ');
                            name.Append(index);
                        }
                        c.ShortName = name.ToString();
                    }
                }
            }
            // Equipment passives are also permanent but are named after the item and, unlike skill
            // passives, get no Source, Targets or LookupValues.
            foreach (Combatant c in singleton.statCalculator.Combatants)
            {
                foreach (Equipment e in c.Character.EquippedEquipment)
                {
                    if (e.ItemSkill.MainPassive != -1)
                    {
                        BattleEffect be = new BattleEffect()
                        {
                            BaseEffect = e.ItemSkill.GetMainPassive(),
                            Duration = -1,
                            MainTarget = c,
                            Name = e.Name,
                            Tags = e.ItemSkill.GetMainPassive().Tags,
                            SourceSkill = e.ItemSkill
                        };
                        singleton.battleEffects.Add(be);
                    }
                }
            }
            // Recalculates before the dead check, so all passives and equipment are already
            // counted.
            singleton.statCalculator.RecalculateStats(true);
            //Check if any party members are already dead
            foreach (Combatant player in players)
            {
                // A player who starts at exactly 0 CHP enters already dead: the death animation
                // jumps to its end and a permanent Death effect is added. CEN is reset to 0 for
                // every player, dead or alive.
                if (player.Character.CurrentStatus["CHP"] == 0)
                {
                    player.IsDeadOrDying = true;
                    player.DefaultAnimationName = "Die";
                    player.CombatSprite.PlayAnimation(player.DefaultAnimationName);
                    player.CombatSprite.AdvanceToEnd();
                    BattleEffect be = new BattleEffect()
                    {
                        BaseEffect = SkillEffect.NormalStatusEffects["Death"].GetMainPassive(),
                        Duration = -1,
                        LookupValues = new Dictionary<string, double>(),
                        MainTarget = player,
                        Source = player,
                        SourceSkill = null,
                        Name = SkillEffect.NormalStatusEffects["Death"].GetMainPassive().Name,
                        Tags = SkillEffect.NormalStatusEffects["Death"].GetMainPassive().Tags,
                        Targets = new List<List<Combatant>>()
                    };
                    singleton.battleEffects.Add(be);
                }
                player.Character.CurrentStatus["CEN"] = 0;
            }
            // The turn list is seeded from randomSeed after all combatants are in place.
            singleton.turnList = new TurnList(singleton.statCalculator.Combatants, singleton.randomSeed.Next());
            singleton.ActionText = string.Empty;
            // Gives OnCombatStart responses the first chance to act. If one fires, the start delay
            // is dropped so it plays at once. Otherwise time advances to the first turn right
            // away, while the StartCombat delay still stands.
            singleton.reactiveEffects.Add(ReactiveEffect.CombatStart());
            singleton.GenerateSkillResponse();
            if (singleton.currentSkill == null)
            {
                singleton.NextTimeEvent();
                singleton.statCalculator.RecalculateStats(true);
            }
            else
            {
                singleton.delayType = DelayType.NoDelay;
            }
        }
        /// <summary>
        /// The order of addPlayers and addMonsters fixes the order of statCalculator.Combatants and preferredTargets.
        /// "c" index expressions and recorded turn choices depend on that order, so both sides of a
        /// replay need the same firstPlayer.
        /// </summary>
        private CombatEngine(List<Combatant> players, List<Combatant> monsters, int fleeThreshold, bool firstPlayer)
        {
            if (players == null || players.Count < 0)
            {
                throw new ArgumentException("players");
            }
            if (monsters == null || monsters.Count < 0)
            {
                throw new ArgumentException("monsters");
            }
            // The lists are kept by reference, so combatants added or removed in the caller's
            // lists show up in this battle's loops.
            this.players = players;
            this.monsters = monsters;
            this.fleeThreshold = fleeThreshold;
            this.firstPlayer = true;
            preferredTargets = new List<Combatant>();
            statusAnimations = new StatusAnimations();
            // Each combatant also gets a blank InputBox, whose bounds UpdateCombatantInputBoxes
            // fills in later.
            Action addPlayers = () =>
                {
                    for (int i = 0; i < players.Count; i++)
                    {
                        statCalculator.AddCombatant(players[i]);
                        statusAnimations.AddCombatant(players[i]);
                        preferredTargets.Add(players[i]);
                        playerBoxes.Add(new InputBox());
                        // i = 0 sits at PlayerBounds[1] and the last entry at PlayerBounds[0].
                        // With three players, the middle one sits at (563.5, 250), as a lone one does.
                        players[i].Position = players[i].OriginalPosition = players.Count == 1 ? (PlayerBounds[0] + PlayerBounds[1]) / 2 : i * 1.0f / (players.Count - 1) * PlayerBounds[0] + (players.Count - 1.0f - i) / (players.Count - 1) * PlayerBounds[1];
                    }
                };
            Action addMonsters = () =>
                {
                    for (int i = 0; i < monsters.Count; i++)
                    {
                        preferredTargets.Add(monsters[i]);
                        statusAnimations.AddCombatant(monsters[i]);
                        statCalculator.AddCombatant(monsters[i]);
                        monsterBoxes.Add(new InputBox());
                        // Monsters mirror the players: index 0 at MonsterBounds[1] (327, 173), the
                        // last at (165, 327), and a single monster at (246, 250).
                        monsters[i].Position = monsters[i].OriginalPosition = monsters.Count == 1 ? (MonsterBounds[0] + MonsterBounds[1]) / 2 : i * 1.0f / (monsters.Count - 1) * MonsterBounds[0] + (monsters.Count - 1.0f - i) / (monsters.Count - 1) * MonsterBounds[1];
                    }
                };
            if(firstPlayer)
            {
                addPlayers();
                addMonsters();
            }
            else
            {
                addMonsters();
                addPlayers();
            }
            // Sprites, the button texture and combat music load only when a game session exists.
            // Without one, buttonTexture stays unset.
            if (Session.singleton != null)
            {
                CreateSelectionSprites();
                AudioManager.PushMusic(TileEngine.Map.CombatMusicCueName);
            }
            // Every battle opens with the 1000 ms start pause, which StartNewCombat drops if an
            // opening response fires.
            delayType = DelayType.StartCombat;
        }
        #endregion
        #region Boxes
        /// <summary>
        /// The first player box stands for both lists when checking registration, which keeps them
        /// from being added twice. This needs at least one player.
        /// </summary>
        private void SetTargetsActive()
        {
            if (!InputScreen.Contains(playerBoxes[0]))
            {
                InputScreen.Add(playerBoxes);
                InputScreen.Add(monsterBoxes);
            }
        }
        private void SetTargetsInactive()
        {
            if (InputScreen.Contains(playerBoxes[0]))
            {
                InputScreen.Remove(playerBoxes);
                InputScreen.Remove(monsterBoxes);
            }
        }
        #endregion
        #region Fleeing
        /// <summary>
        /// Only sets the delay. The roll happens in UpdateDelay once the 700 ms pause has passed.
        /// Throws during a monster's turn.
        /// </summary>
        public static void AttemptFlee()
        {
            CheckSingleton();
            if (singleton.turnList.CurrentTurn() is CombatantMonster)
            {
                throw new InvalidOperationException("Only the players may flee.");
            }
            singleton.delayType = DelayType.FleeAttempt;
        }
        /// <summary>
        /// fleeThreshold works as a percentage: the roll is 0 to 99, so a threshold of 30 succeeds
        /// on rolls 0 to 29.
        /// </summary>
        private bool CalculateFleeAttempt()
        {
            return randomSeed.Next(100) < fleeThreshold;
        }
        #endregion
        #region Ending Combat
        /// <summary>
        /// Except after a loss, each player's battle status is copied back to the character with
        /// CEN reset and the death state kept. A set OnCombatOver replaces the built-in handling.
        /// The battle is always cleared at the end, so no static member can be used afterward.
        /// </summary>
        private void EndCombat(CombatEndingState combatEndingState)
        {
            AudioManager.PopMusic();
            if (combatEndingState != CombatEndingState.Loss)
            {
                foreach (Combatant player in players)
                {
                    // A new CurrentStatus is built from the battle status instead of sharing the
                    // same object.
                    player.Character.CurrentStatus = new CurrentStatus(player.CurrentStatus);
                    player.Character.CurrentStatus["CEN"] = 0;
                    player.Character.IsDeadOrDying = player.IsDeadOrDying;
                }
            }
            if (OnCombatOver != null)
            {
                OnCombatOver(combatEndingState);
            }
            else
            {
                switch (combatEndingState)
                {
                    case CombatEndingState.Victory:
                        if (Session.singleton != null)
                        {
                            int experience = 0;
                            int gold = 0;
                            List<Gear> gearRewards = new List<Gear>();
                            // Rewards are summed over every monster with rolls from
                            // Session.Random, and each kill is recorded for the party before the
                            // rewards screen opens.
                            foreach (CombatantMonster monster in monsters)
                            {
                                Monster mons = monster.Monster;
                                Session.Party.AddMonsterKill(mons);
                                experience += mons.CalculateExperienceReward(Session.Random);
                                gold += mons.CalculateGoldReward(Session.Random);
                                gearRewards.AddRange(mons.CalculateGearDrop(Session.Random));
                            }
                            Session.ScreenManager.AddScreen(new RewardsScreen(RewardsScreen.RewardScreenMode.Combat, experience, gold, gearRewards));
                            TileEngine.UpdateLastInteraction();
                        }
                        break;
                    case CombatEndingState.Loss:
                        if (Session.singleton != null)
                        {
                            ScreenManager screenManager = Session.ScreenManager;
                            // The save runs on a thread handed to GameOverScreen. It is started
                            // here only if the screen has not already started it.
                            Thread t = new Thread(() => Session.singleton.SaveThisSession(null, true));
                            screenManager.AddScreen(new GameOverScreen(t));
                            if (t.ThreadState == ThreadState.Unstarted)
                            {
                                t.Start();
                            }
                        }
                        break;
                    case CombatEndingState.Fled:
                        Session.RecalculateStats();
                        break;
                }
            }
            ClearCombat();
        }

        /// <summary>
        /// Unregisters all four input box lists before dropping the engine, so no combat button
        /// stays registered with InputScreen.
        /// </summary>
        public static void ClearCombat()
        {
            if (singleton != null)
            {
                InputScreen.Remove(singleton.playerBoxes);
                InputScreen.Remove(singleton.monsterBoxes);
                InputScreen.Remove(singleton.leftBoxes);
                InputScreen.Remove(singleton.rightBoxes);
                singleton = null;
            }
        }
        #endregion
        #region Updating
        /// <summary>
        /// Does nothing while no battle is active.
        /// </summary>
        public static void Update(GameTime gameTime)
        {
            if (singleton == null)
            {
                return;
            }
            singleton.UpdateCombatEngine(gameTime);
        }

        /// <summary>
        /// Sets a skill's target (or the first possible target if no target 
        /// has been selected).
        /// </summary>
        public static void SetDefaultTarget()
        {
            // Fills only the next open target slot. A skill that needs more targets still waits
            // for the rest.
            if (!singleton.currentSkill.FinishedTargets())
            {
                singleton.currentSkill.NextTarget(singleton.DefaultTarget(singleton.currentSkill.NextTargetType()));
            }
        }

        /// <summary>
        /// Targets in order of preference. It starts in the calculator order, and each target the
        /// player picks moves to the front, so DefaultTarget offers the most recently chosen target
        /// that is still valid.
        /// </summary>
        List<Combatant> preferredTargets;
        /// <summary>
        /// Position of the last response started in this chain, as (priority, battle effect index,
        /// response index). GenerateSkillResponse only considers responses after it, so each fires
        /// at most once until the cursor is reset to (0, -1, -1).
        /// </summary>
        int minResponsePriority = 0;
        int minResponsePriorityLastEffect = -1;
        int minResponsePriorityLastEffectSubEffect = -1;
        /// <summary>
        /// Returns the first preferred combatant that is a possible target, or else the first
        /// possible target. With no possible target, the final index throws.
        /// </summary>
        private Combatant DefaultTarget(string type)
        {
            statCalculator.CurrentCombatant = highlightedCombatant;
            GeneratePossibleTargets(type);
            for (int i = 0; i < preferredTargets.Count; i++)
            {
                if (PossibleTargets.Contains(preferredTargets[i]))
                {
                    return preferredTargets[i];
                }
            }
            return PossibleTargets[0];
        }

        /// <summary>
        /// One frame of battle: finish any pause, update combatants, calculate or animate the
        /// running skill, then, once it completes, pay for the turn, run responses, check for the
        /// end of the battle and pick the next actor before handling input.
        /// </summary>
        private void UpdateCombatEngine(GameTime gameTime)
        {
            if (highlightedCombatant != null && singleton.currentSkill != null)
            {
                SetTargets(singleton.currentSkill.CurrentTargets());
            }
            UpdateDelay(gameTime.ElapsedGameTime.Milliseconds);
            // UpdateDelay can end the battle after a successful flee, which clears the singleton.
            // The rest of the frame is then skipped.
            if (singleton == null)
            {
                return;
            }
            foreach (Combatant c in players)
            {
                c.Update(gameTime);
            }
            foreach (Combatant c in monsters)
            {
                c.Update(gameTime);
            }
            if (currentSkill != null)
            {
                if (currentSkill.IsStarted)
                {
                    ActionText = currentSkill.ActionText;
                    if (!currentSkill.IsCalculated)
                    {
                        // The skill is calculated once, with a fresh draw from randomSeed. With
                        // animation off, its script output goes to CombatLog and the script is
                        // dropped, so nothing is played.
                        SkillCalculator.CalculateSkill(battleEffects, currentSkill, statCalculator, reactiveEffects, dispelledEffects, animateCombat, randomSeed.Next());
                        if (!animateCombat)
                        {
                            CombatLog.AddRange(currentSkill.AnimationScript.GenerateTextOutput());
                            if (!animateCombat)
                            {
                                currentSkill.AnimationScript = null;
                            }
                        }
                    }
                    else
                    {
                        currentSkill.Update(gameTime);
                    }
                }
                else
                {
                    ActionText = "Choose a Target";
                }
            }
            statusAnimations.Update(gameTime);
            // Runs only after any pause has finished. The turn owner pays one full turn of TIM, is
            // marked as done and loses the highlight, and an AfterTurn reactive is queued.
            // Responses to it run before victory or defeat is checked.
            if (delayType == DelayType.NoDelay && currentSkill != null && currentSkill.IsCompleted)
            {
                targets = null;
                if (currentSkill.UsedItem != null)
                {
                    Session.Party.RemoveFromInventory(currentSkill.UsedItem, 1);
                }
                if (highlightedCombatant != null && !highlightedCombatant.IsTurnTaken)
                {
                    highlightedCombatant.CurrentStatus["TIM"] -= TurnList.DISCRETE_MAX_TIME;
                    highlightedCombatant.IsTurnTaken = true;
                    highlightedCombatant = null;
                    reactiveEffects.Add(ReactiveEffect.AfterTurn(turnList.CurrentTurn()));
                }
                singleton.statCalculator.RecalculateStats(true);
                GenerateSkillResponse();
                if (currentSkill == null)
                {
                    // Defeat is checked before victory, so if both sides fall together the battle
                    // counts as lost.
                    if (ArePlayersDefeated)
                    {
                        EndCombat(CombatEndingState.Loss);
                        return;
                    }
                    if (AreMonstersDefeated)
                    {
                        EndCombat(CombatEndingState.Victory);
                        return;
                    }
                    // Picks a combatant still owed an action. The players loop runs last, so any
                    // such player wins over any monster, and within a list the last one found
                    // wins.
                    foreach (Combatant monster in monsters)
                    {
                        if (!monster.IsTurnTaken)
                        {
                            highlightedCombatant = monster;
                        }
                    }
                    foreach (Combatant player in players)
                    {
                        if (!player.IsTurnTaken)
                        {
                            highlightedCombatant = player;
                        }
                    }
                    // With nobody left to act, or only a dead one, time resumes after the 200 ms
                    // EndTurn pause.
                    if (highlightedCombatant == null || highlightedCombatant.IsDeadOrDying)
                    {
                        minResponsePriority = 0;
                        minResponsePriorityLastEffect = -1;
                        minResponsePriorityLastEffectSubEffect = -1;
                        delayType = DelayType.EndTurn;
                    }
                    else
                    {
                        BeginTurn(highlightedCombatant);
                    }
                }
            }
            HandleInput();
        }

        /// <summary>
        /// Finds the next response effect to run and makes it the current skill. When none is left,
        /// it removes the dispelled effects and clears the skill, which ends the chain.
        /// </summary>
        private void GenerateSkillResponse()
        {
            BattleEffect maxPriorityEffect = null;
            int maxPriorityResponse = 0;
            int maxPriority = int.MaxValue;
            foreach (BattleEffect battleEffect in battleEffects)
            {
                singleton.statCalculator.CurrentBattleEffect = battleEffect;
                for (int i = 0; i < battleEffect.BaseEffect.ResponseEffects.Count; i++)
                {
                    ResponseEffect effect = battleEffect.BaseEffect.ResponseEffects[i];
                    // Only responses after the cursor are eligible: a higher priority number, or
                    // the same priority with a later battle effect, or the same effect with a
                    // later response. With the cursor at (2, 3, 0), a priority 2 response at
                    // effect 3, index 1 is eligible, while one at effect 1 is not.
                    if (effect.Priority > minResponsePriority ||
                        (effect.Priority == minResponsePriority &&
                        (battleEffects.IndexOf(battleEffect) > minResponsePriorityLastEffect ||
                            (battleEffects.IndexOf(battleEffect) == minResponsePriorityLastEffect &&
                            i > minResponsePriorityLastEffectSubEffect))))
                    {
                        // Lower numbers win, and the strict comparison keeps the first one found
                        // among equal priorities, so ties go to the earlier effect and response.
                        if (effect.Priority < maxPriority)
                        {
                            bool allFound = true;
                            // A plain prerequisite needs at least one queued reactive to match it,
                            // and one starting with - needs none to match. The first prerequisite
                            // that fails stops the check.
                            foreach (string preReq in effect.PreReqs)
                            {
                                bool negative = preReq.StartsWith("-");
                                string rea = preReq;
                                if (negative)
                                {
                                    rea = rea.Substring(1);
                                }
                                if (!allFound)
                                {
                                    break;
                                }
                                allFound = negative;
                                foreach (ReactiveEffect r in reactiveEffects)
                                {
                                    if (ElicitsReaction(rea, r))
                                    {
                                        allFound = !negative;
                                    }
                                }
                            }
                            if (allFound)
                            {
                                maxPriorityEffect = battleEffect;
                                maxPriorityResponse = i;
                                maxPriority = effect.Priority;
                            }
                        }
                    }
                }
            }
            if (maxPriorityEffect != null)
            {
                currentSkill = null;
                // The response text is parsed into keys. BaseSkill names the skill, and "this"
                // means the effect's own origin skill. ActiveNumber picks one of that skill's
                // active skills. Links "This" ties the new skill to this effect's index. Targets
                // is a comma-separated list that the calculator resolves.
                Dictionary<string, string> maxPriorityResult = CombatHelper.GetExpressionValues(maxPriorityEffect.BaseEffect.ResponseEffects[maxPriorityResponse].Response);
                if (maxPriorityResult["BaseSkill"] == "this")
                {
                    currentSkill = new CombatSkill(maxPriorityEffect.BaseEffect.OriginSkill.ActiveSkills[int.Parse(maxPriorityResult["ActiveNumber"])]);
                }
                else
                {
                    // Base skills are searched first, then every combatant's own skills. A name
                    // that is found nowhere throws.
                    foreach (Skill skill in Skill.BaseSkills)
                    {
                        if (skill.Name == maxPriorityResult["BaseSkill"])
                        {
                            currentSkill = new CombatSkill(skill.ActiveSkills[int.Parse(maxPriorityResult["ActiveNumber"])]);
                            break;
                        }
                    }
                    if (currentSkill == null)
                    {
                        foreach (Combatant c in singleton.statCalculator.Combatants)
                        {
                            foreach (Skill skill in c.Character.Skills)
                            {
                                if (skill.Name == maxPriorityResult["BaseSkill"])
                                {
                                    currentSkill = new CombatSkill(skill.ActiveSkills[int.Parse(maxPriorityResult["ActiveNumber"])]);
                                    break;
                                }
                            }
                        }
                    }
                    if (currentSkill == null)
                    {
                        throw new Exception("Skill " + maxPriorityResult["BaseSkill"] + " not found.");
                    }
                }
                if (maxPriorityResult.ContainsKey("Links") && maxPriorityResult["Links"] == "This")
                {
                    currentSkill.Links = new List<string>() { battleEffects.IndexOf(maxPriorityEffect).ToString() };
                }
                // The response acts as the effect's main target and is marked as started, which
                // skips the target prompt in HandleInput. The cursor then moves to this response.
                currentSkill.User = maxPriorityEffect.MainTarget;
                currentSkill.IsStarted = true;
                minResponsePriority = maxPriorityEffect.BaseEffect.ResponseEffects[maxPriorityResponse].Priority;
                minResponsePriorityLastEffect = battleEffects.IndexOf(maxPriorityEffect);
                minResponsePriorityLastEffectSubEffect = maxPriorityResponse;
                singleton.statCalculator.CurrentBattleEffect = maxPriorityEffect;
                if (maxPriorityResult.ContainsKey("Targets"))
                {
                    foreach (string ta in maxPriorityResult["Targets"].Split(','))
                    {
                        currentSkill.NextTarget(singleton.statCalculator.GetTarget(ta));
                    }
                }
            }
            else
            {
                // No response is pending, so ended effects can leave battleEffects. Stats are
                // recalculated only when something was actually removed.
                currentSkill = null;
                foreach (BattleEffect be in dispelledEffects)
                {
                    battleEffects.Remove(be);
                }
                if (dispelledEffects.Count > 0)
                {
                    statCalculator.RecalculateStats(true);
                }
                dispelledEffects = new List<BattleEffect>();
            }
        }


        /// <summary>
        /// Tests one prerequisite against one queued reactive. statCalculator.CurrentBattleEffect
        /// must be the effect that owns the prerequisite, because target names are resolved through
        /// it. An unlisted Reactive kind, or a reactive of another type, returns false.
        /// </summary>
        private bool ElicitsReaction(string reaction, ReactiveEffect reactive)
        {
            Dictionary<string, string> reactionValues = CombatHelper.GetExpressionValues(reaction);
            switch (reactionValues["Reactive"])
            {
                // With SkillEffect "this" and a Number, any dispelled copy of that numbered skill
                // effect from the same origin skill and the same source matches. "this" without a
                // Number needs the very same effect instance, and any other value is compared with
                // the effect's name. Target and Tags narrow the match further.
                case "Dispel":
                    if (reactive.type == ReactiveEffect.ReactiveType.DISPEL)
                    {
                        if (reactionValues.ContainsKey("SkillEffect"))
                        {
                            if (reactionValues["SkillEffect"] == "this")
                            {
                                if (reactionValues.ContainsKey("Number"))
                                {
                                    if (!(reactive.appliedEffect.BaseEffect.OriginSkill == statCalculator.CurrentBattleEffect.BaseEffect.OriginSkill
                                        && reactive.appliedEffect.BaseEffect == statCalculator.CurrentBattleEffect.BaseEffect.OriginSkill.SkillEffects[int.Parse(reactionValues["Number"])]
                                        && reactive.appliedEffect.Source == statCalculator.CurrentBattleEffect.Source))
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    if (reactive.appliedEffect != statCalculator.CurrentBattleEffect)
                                    {
                                        return false;
                                    }
                                }

                            }
                            else
                            {
                                if (reactionValues["SkillEffect"] != reactive.appliedEffect.Name)
                                {
                                    return false;
                                }
                            }
                        }
                        if (reactionValues.ContainsKey("Target") && !statCalculator.CurrentBattleEffect.GetTargets(reactionValues["Target"]).Contains(reactive.combatant))
                        {
                            return false;
                        }
                        if (reactionValues.ContainsKey("Tags") && !SkillCalculator.MatchTags(reactionValues["Tags"], reactive.appliedEffect.BaseEffect.Tags, ' ', ' '))
                        {
                            return false;
                        }
                        return true;
                    }
                    break;
                // Matches only the first combatant that the Target name resolves to.
                case "OnTurn":
                    if (reactive.type == ReactiveEffect.ReactiveType.ON_TURN)
                    {
                        if (reactive.combatant == statCalculator.CurrentBattleEffect.GetTargets(reactionValues["Target"])[0])
                        {
                            return true;
                        }
                    }
                    break;
                case "OnSkill":
                    // Each space-separated tag must be on the used skill, and a tag starting with
                    // ! must not be. Without Tags, an optional Name must equal the skill's name,
                    // and without either, any skill by these users matches.
                    if (reactive.type == ReactiveEffect.ReactiveType.ON_SKILL && statCalculator.CurrentBattleEffect.GetTargets(reactionValues["User"]).Contains(reactive.combatant))
                    {
                        if (reactionValues.ContainsKey("Tags"))
                        {
                            string[] tags = reactionValues["Tags"].Split(' ');
                            for (int i = 0; i < tags.Length; i++)
                            {
                                if (tags[i].StartsWith("!"))
                                {
                                    if (reactive.sourceSkill.BaseActiveSkill.Tags.Contains(tags[i].Substring(1)))
                                    {
                                        return false;
                                    }
                                    continue;
                                }
                                if (!reactive.sourceSkill.BaseActiveSkill.Tags.Contains(tags[i]))
                                {
                                    return false;
                                }
                            }
                            return true;
                        }
                        else
                        {
                            if (reactionValues.ContainsKey("Name"))
                            {
                                if (reactive.sourceSkill.BaseActiveSkill.Name.Equals(reactionValues["Name"]))
                                {
                                    return true;
                                }
                            }
                            else
                            {
                                return true;
                            }
                        }
                    }
                    break;
                case "AfterTurn":
                    if (reactive.type == ReactiveEffect.ReactiveType.AFTER_TURN)
                    {
                        if (reactive.combatant == statCalculator.CurrentBattleEffect.GetTargets(reactionValues["Target"])[0])
                        {
                            return true;
                        }
                    }
                    break;
                // Name, Target and Tags are each optional. Every one that is given must match the
                // applied effect.
                case "Apply":
                    if (reactive.type == ReactiveEffect.ReactiveType.APPLY)
                    {
                        if (reactionValues.ContainsKey("Name"))
                        {
                            if (!(reactive.appliedEffect.Name == reactionValues["Name"]))
                            {
                                return false;
                            }
                        }
                        if (reactionValues.ContainsKey("Target") && !statCalculator.CurrentBattleEffect.GetTargets(reactionValues["Target"]).Contains(reactive.combatant))
                        {
                            return false;
                        }
                        if (reactionValues.ContainsKey("Tags") && !SkillCalculator.MatchTags(reactionValues["Tags"],reactive.appliedEffect.Tags, '|', ' '))
                        {
                            return false;
                        }
                        return true;
                    }
                    break;
                // Compares the stat's value after the change with the bound, not the amount that
                // changed.
                case "OnStat":
                    if (reactive.type == ReactiveEffect.ReactiveType.DELTA)
                    {
                        foreach (Combatant c in statCalculator.CurrentBattleEffect.GetTargets(reactionValues["Target"]))
                        {
                            if (reactive.combatant == c && reactive.stat == reactionValues["Stat"])
                            {
                                int stat = reactive.combatant.CurrentStatus[reactionValues["Stat"]];
                                int value = int.Parse(reactionValues["Value"]);
                                if (IsInequalityMet(stat, reactionValues["Inequality"], value))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    break;
                case "OnCombatStart":
                    if (reactive.type == ReactiveEffect.ReactiveType.COMBAT_START)
                    {
                        return true;
                    }
                    break;
                // Compares the amount of the change itself. Source "NotNull" accepts any change
                // caused by a skill, and any other Source name needs the skill's user among that
                // effect's targets. Changes from AdvanceEffects carry no source skill, so they
                // never match here.
                case "StatDelta":
                    if (reactive.type == ReactiveEffect.ReactiveType.DELTA)
                    {
                        foreach (Combatant c in statCalculator.CurrentBattleEffect.GetTargets(reactionValues["Target"]))
                        {
                            if (reactive.combatant == c)
                            {

                                if (reactionValues["Source"] == "NotNull")
                                {
                                    if (reactive.sourceSkill == null)
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    if (reactive.sourceSkill == null || reactive.sourceSkill.User == null || !statCalculator.CurrentBattleEffect.GetTargets(reactionValues["Source"]).Contains(reactive.sourceSkill.User))
                                    {
                                        return false;
                                    }
                                }
                                if (reactionValues.ContainsKey("Tags") && !SkillCalculator.MatchTags(reactionValues["Tags"], reactive.sourceSkill.BaseActiveSkill.Tags, '|', ' '))
                                {
                                    return false;
                                }
                                if (reactionValues["Stat"] == reactive.stat && IsInequalityMet(reactive.amount, reactionValues["Inequality"], int.Parse(reactionValues["Value"])))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    break;

            }
            return false;
        }


        /// <summary>
        /// Four named comparisons: less is &lt;, leq is &lt;=, meq is &gt;= and more is &gt;. Any
        /// other name returns false rather than throwing.
        /// </summary>
        public static bool IsInequalityMet(int stat, string inequality, int value)
        {
            if (inequality == "less" && stat < value)
            {
                return true;
            }
            else if (inequality == "leq" && stat <= value)
            {
                return true;
            }
            else if (inequality == "meq" && stat >= value)
            {
                return true;
            }
            else if (inequality == "more" && stat > value)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps each control effect that applies to c to the battle effect carrying it. A control
        /// effect already in the map is skipped, so the earliest battle effect in the list wins.
        /// </summary>
        private static Dictionary<ControlEffect, BattleEffect> GetControlEffects(Combatant c)
        {
            Dictionary<ControlEffect, BattleEffect> controlEffects = new Dictionary<ControlEffect, BattleEffect>();
            foreach (BattleEffect effect in GetBattleEffects())
            {
                foreach (ControlEffect control in effect.BaseEffect.ControlEffects)
                {
                    if (!controlEffects.ContainsKey(control) && effect.GetTargets(control.Targets).Contains(c))
                    {
                        controlEffects.Add(control, effect);
                    }
                }
            }
            return controlEffects;
        }

        /// <summary>
        /// A skill is usable when it has a main active skill, passes every control effect's tag
        /// restriction, has at least one possible target for each target type and meets every
        /// prerequisite. In a restriction "A !B", the skill must carry tag A and must not carry tag
        /// B.
        /// </summary>
        public static bool IsSkillUsable(Combatant c, Skill s)
        {
            Dictionary<ControlEffect, BattleEffect> controlEffects = GetControlEffects(c);
            singleton.statCalculator.CurrentCombatant = c;
            if (s.MainActive != -1)
            {
                List<string> skillTags = new List<string>(s.GetMainActive().Tags.Split(' '));
                foreach (ControlEffect control in controlEffects.Keys)
                {
                    if (control.SkillTagRestriction != "")
                    {
                        string[] restrictions = control.SkillTagRestriction.Split(' ');
                        foreach (string restriction in restrictions)
                        {
                            if (restriction.StartsWith("!"))
                            {
                                if (skillTags.Contains(restriction.Substring(1)))
                                {
                                    return false;
                                }
                                continue;
                            }
                            if (!skillTags.Contains(restriction))
                            {
                                return false;
                            }
                        }
                    }
                }
                // Generating targets overwrites the static PossibleTargets, so checking usability
                // during targeting changes the list that HandleInput reads.
                foreach (string targetType in s.GetMainActive().TargetTypes)
                {
                    singleton.statCalculator.CurrentCombatant = c ?? singleton.highlightedCombatant;
                    CombatEngine.GeneratePossibleTargets(targetType, controlEffects);
                    if (CombatEngine.PossibleTargets.Count == 0)
                    {
                        return false;
                    }
                }
                foreach (string prereq in s.GetMainActive().Prerequisite)
                {
                    if (Calculator.EvaluateExpression(prereq, singleton.statCalculator) == 0)
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Set once the action buttons are built for this turn so they are not rebuilt every frame.
        /// It is cleared when the turn leaves the player, when targeting starts and when the skill
        /// screen closes.
        /// </summary>
        bool actionInputBoxesUpdated = false;
        /// <summary>
        /// Right-hand action labels. HandleActionsButtonsInput switches on these exact strings, and
        /// magic users see Spell in place of Skill.
        /// </summary>
        string[] actionList = new string[] { "Attack", "Skill", "Item", "Defend", "Flee" };
        string[] magicActionList = new string[] { "Attack", "Spell", "Item", "Defend", "Flee" };
        Skill[] skillsList = new Skill[] { Skill.BaseSkills[0], null, null, Skill.BaseSkills[1], Skill.BaseSkills[2] };


        /// <summary>
        /// The possible targets shown as buttons, kept so DrawSelectionSprites can ring every
        /// option.
        /// </summary>
        List<Combatant> PossibleActionTargets = null;
        bool targetInputBoxesUpdated = false;
        /// <summary>
        /// Drives player input in three states. When it is not the player's turn, every button is
        /// hidden. With no skill yet, the action and pinned-skill buttons are shown. With a skill
        /// chosen, target buttons and taps on combatants pick, preview or cancel the target until
        /// the skill starts.
        /// </summary>
        private void HandleInput()
        {
            if (!IsPlayersTurn() || highlightedCombatant == null)
            {
                actionInputBoxesUpdated = false;
                targetInputBoxesUpdated = false;
                PossibleActionTargets = null;
                UpdateButtonInputBoxes(null, null, null, null);
                return;
            }
            if (currentSkill == null)
            {
                SetTargetsInactive();
                if (!actionInputBoxesUpdated)
                {
                    Player player = highlightedCombatant.Character as Player;
                    Func<string, bool> isPinnedSkillUnusable = (string skillName) =>
                        {
                            Skill pinnedSkill = player.Skills.Find(s => s.Name == skillName);
                            return pinnedSkill == null || !CombatEngine.IsSkillUsable(highlightedCombatant, pinnedSkill);
                        };
                    // A pinned skill is disabled if the player no longer has it or it fails
                    // IsSkillUsable. On the right, only Attack can be disabled.
                    bool[] leftDisabled = player.PinnedSkills.Select<string, bool>(pinnedSkill => isPinnedSkillUnusable(pinnedSkill)).ToArray();
                    string[] rightStrings = highlightedCombatant.Character.CharacterClass.MagicUser ? magicActionList : actionList;
                    bool[] rightDisabled = new bool[] { !IsSkillUsable(highlightedCombatant, Skill.BaseSkills[0]), false, false, false, false };
                    UpdateButtonInputBoxes(player.PinnedSkills.ToArray(), leftDisabled, rightStrings, rightDisabled);
                    actionInputBoxesUpdated = true;
                }
                HandleActionsButtonsInput();
                return;
            }
            SetTargetsActive();
            if (actionInputBoxesUpdated)
            {
                UpdateButtonInputBoxes(null, null, null, null);
                actionInputBoxesUpdated = false;
            }
            if (highlightedCombatant.IsTurnTaken || currentSkill.IsStarted)
            {
                return;
            }
            // Built once per targeting step. The left buttons list possible monster targets by
            // short name and the right buttons possible player targets by full name, and each
            // non-empty side ends with Cancel.
            if (!targetInputBoxesUpdated && PossibleTargets != null)
            {
                bool potentiallyHasTargets = false;
                List<string> monsterNames = new List<string>();
                foreach (Combatant monster in CombatEngine.Monsters)
                {
                    if (PossibleTargets.Contains(monster))
                    {
                        monsterNames.Add(monster.ShortName);
                        potentiallyHasTargets = true;
                    }
                }
                if (potentiallyHasTargets)
                {
                    monsterNames.Add("Cancel");
                    potentiallyHasTargets = false;
                }
                List<string> playerNames = new List<string>();
                foreach (Combatant player in CombatEngine.Players)
                {
                    if (PossibleTargets.Contains(player))
                    {
                        playerNames.Add(player.Name);
                        potentiallyHasTargets = true;
                    }
                }
                if (potentiallyHasTargets)
                {
                    playerNames.Add("Cancel");
                    potentiallyHasTargets = false;
                }
                bool[] leftDisabled = monsterNames.Select<string, bool>(monster => false).ToArray();
                bool[] rightDisabled = playerNames.Select<string, bool>(player => false).ToArray();
                UpdateButtonInputBoxes(monsterNames.ToArray(), leftDisabled, playerNames.ToArray(), rightDisabled);
                targetInputBoxesUpdated = true;
                PossibleActionTargets = CombatEngine.PossibleTargets;
            }
            int mouseOverTarget = -1;
            int mouseClickTarget = -1;
            float closestDistance = 1000000;
            int closestDistanceTarget = -1;
            bool cancel = false;
            bool timeout = false;
            bool hover = false;
            Combatant target = null;
            if (leftBoxes.Count > 0)
            {
                // The last box on a side is Cancel. Box i before it belongs to the i-th possible
                // target on that side, counted by j over that side's combatants in list order. A
                // click picks the target, and hovering previews it.
                for (int i = 0; i < leftBoxes.Count - 1; i++)
                {
                    if (leftBoxes[i].IsTriggered() || leftBoxes[i].IsHover())
                    {
                        int j = 0;
                        foreach (Combatant p in Monsters)
                        {
                            if (PossibleTargets.Contains(p))
                            {
                                if (j == i)
                                {
                                    if (leftBoxes[i].IsTriggered())
                                    {
                                        target = p;
                                        break;
                                    }
                                    hover = true;
                                    mouseOverTarget = statCalculator.Combatants.IndexOf(p);
                                    break;
                                }
                                j++;
                            }
                        }
                    }
                    else if (leftBoxes[i].IsOff())
                    {
                        timeout = true;
                    }
                }
                if (leftBoxes[leftBoxes.Count - 1].IsTriggered())
                {
                    cancel = true;
                }
                else if (leftBoxes[leftBoxes.Count - 1].IsHover())
                {
                    hover = true;
                }
            }
            if (rightBoxes.Count > 0)
            {
                for (int i = 0; i < rightBoxes.Count - 1; i++)
                {
                    if (rightBoxes[i].IsTriggered() || rightBoxes[i].IsHover())
                    {
                        int j = 0;
                        foreach (Combatant p in Players)
                        {
                            if (PossibleTargets.Contains(p))
                            {
                                if (j == i)
                                {
                                    if (rightBoxes[i].IsTriggered())
                                    {
                                        target = p;
                                        break;
                                    }
                                    hover = true;
                                    mouseOverTarget = statCalculator.Combatants.IndexOf(p);
                                    break;
                                }
                                j++;
                            }
                        }
                    }
                    else if (rightBoxes[i].IsOff())
                    {
                        timeout = true;
                    }
                }
                if (rightBoxes[rightBoxes.Count - 1].IsTriggered())
                {
                    cancel = true;
                }
                else if (rightBoxes[rightBoxes.Count - 1].IsHover())
                {
                    hover = true;
                }
            }
            // When no button is under the pointer, taps on the battlefield are checked. A box
            // counts only if its centre is the nearest one to the touch point, by squared
            // distance. A click, or a box reporting IsOff, sets timeout, which keeps the touch
            // from being read as a cancel.
            if (!hover)
            {
                for (int i = 0; i < monsters.Count; i++)
                {
                    float distance;
                    if (InputManager.CurrentTouch.X != -1)
                    {
                        distance = ((new Vector2(monsterBoxes[i].bounds.Center.X, monsterBoxes[i].bounds.Center.Y) - InputManager.CurrentTouch)).LengthSquared();
                        if (distance < closestDistance)
                        {
                            closestDistance = distance;
                            closestDistanceTarget = i;
                        }
                    }
                    if (monsterBoxes[i].IsTriggered() && closestDistanceTarget == i)
                    {
                        mouseClickTarget = statCalculator.Combatants.IndexOf(monsters[i]);
                        timeout = true;
                    }
                    else if (monsterBoxes[i].IsHover() && closestDistanceTarget == i)
                    {
                        mouseOverTarget = statCalculator.Combatants.IndexOf(monsters[i]);
                    }
                    else if (monsterBoxes[i].IsOff())
                    {
                        timeout = true;
                    }
                }
                for (int i = 0; i < players.Count; i++)
                {
                    float distance;
                    if (InputManager.CurrentTouch.X != -1)
                    {
                        distance = ((new Vector2(playerBoxes[i].bounds.Center.X, playerBoxes[i].bounds.Center.Y) - InputManager.CurrentTouch)).LengthSquared();
                        if (distance < closestDistance)
                        {
                            closestDistance = distance;
                            closestDistanceTarget = i;
                        }
                    }
                    if (playerBoxes[i].IsTriggered() && closestDistanceTarget == i)
                    {
                        mouseClickTarget = statCalculator.Combatants.IndexOf(players[i]);
                        timeout = true;
                    }
                    else if (playerBoxes[i].IsHover() && closestDistanceTarget == i)
                    {
                        mouseOverTarget = statCalculator.Combatants.IndexOf(players[i]);
                    }
                    else if (playerBoxes[i].IsOff())
                    {
                        timeout = true;
                    }
                }
                if (mouseClickTarget != -1 && PossibleTargets.Contains(statCalculator.Combatants[mouseClickTarget]))
                {
                    target = statCalculator.Combatants[mouseClickTarget];
                }
            }
            // Confirms when the skill needs no targets, Ok is pressed or a target was picked. The
            // picked target moves to the front of preferredTargets and the target buttons are
            // hidden. The choice is recorded and the skill starts only once every slot is filled.
            if (cancel == false && ((currentSkill.TotalTargets() == 0 || InputManager.IsActionTriggered(InputManager.Action.Ok) || target != null)))
            {
                if (target != null)
                {
                    preferredTargets.Remove(target); // Move to front of list
                    preferredTargets.Insert(0, target);
                    currentSkill.SetTarget(target);
                }
                targetInputBoxesUpdated = false;
                PossibleActionTargets = null;
                UpdateButtonInputBoxes(null, null, null, null);
                if (currentSkill.FinishedTargets())
                {
                    RecordTurnChoice(currentSkill);
                    currentSkill.Start();
                    return;
                }
            }
            else if (mouseOverTarget != -1)
            {
                if (PossibleTargets.Contains(statCalculator.Combatants[mouseOverTarget]))
                {
                    currentSkill.SetTarget(statCalculator.Combatants[mouseOverTarget]);
                }
            }
            else if (cancel || InputManager.IsActionTriggered(InputManager.Action.Back) || ((!timeout) && InputManager.IsTouchTriggered()))
            {
                // The Cancel button, Back, or a tap while timeout stayed false drops the skill and
                // returns to the action buttons.
                currentSkill = null;
                SetTargets(null);
                UpdateButtonInputBoxes(null, null, null, null);
                targetInputBoxesUpdated = false;
                PossibleActionTargets = null;
                return;
            }
            // Gold-highlights the button of the first target. A right-team target is indexed past
            // the left list and its Cancel button, and a left-team target uses its PossibleTargets
            // index directly.
            if (targets[0].RightTeam)
            {
                boxHighlighted = true;
                highlightedBoxLeft = false;
                highlightedBox = PossibleTargets.IndexOf(targets[0]) - (leftBoxes.Count == 0 ? 0 : leftBoxes.Count + 1);
            }
            else
            {
                boxHighlighted = true;
                highlightedBoxLeft = true;
                highlightedBox = PossibleTargets.IndexOf(targets[0]);
            }
        }

        /// <summary>
        /// Starts the skill behind a tapped button. Left buttons are pinned skills, and right
        /// buttons are the fixed actions. Every action except Skill, Spell and Item sets the skill
        /// at once.
        /// </summary>
        private void HandleActionsButtonsInput()
        {
            for (int i = 0; i < leftBoxes.Count; i++)
            {
                if (leftBoxes[i].IsTriggered())
                {
                    // Left buttons are matched to the character's skills by label, so a pinned
                    // name the character lacks, or an unusable skill, does nothing.
                    Skill pinnedSkill = HighlightedCombatant.Character.Skills.Find(s => s.Name == leftBoxStrings[i]);
                    if (pinnedSkill != null && CombatEngine.IsSkillUsable(HighlightedCombatant, pinnedSkill))
                    {
                        SetSkill(new CombatSkill(pinnedSkill));
                        CombatEngine.SetDefaultTarget();
                        break;
                    }
                }
            }
            for (int i = 0; i < rightBoxes.Count; i++)
            {
                if (rightBoxes[i].IsTriggered())
                {
                    switch (rightBoxStrings[i])
                    {
                        case "Attack":
                            if (!CombatEngine.IsSkillUsable(HighlightedCombatant, Skill.BaseSkills[0]))
                            {
                                return;
                            }
                            CombatEngine.SetSkill(new CombatSkill(Skill.BaseSkills[0]));
                            CombatEngine.SetDefaultTarget();
                            return;
                        case "Spell":
                        case "Skill":
                            // Opens the skill screen. Closing it rebuilds the action buttons, and
                            // a chosen skill comes back through spellbookScreen_SpellSelected.
                            SkillScreen spellbookScreen = new SkillScreen(HighlightedCombatant);
                            spellbookScreen.Exiting += (e, o) =>
                                {
                                    actionInputBoxesUpdated = false;
                                };
                            spellbookScreen.SpellSelected += new SkillScreen.SpellSelectedHandler(spellbookScreen_SpellSelected);
                            Session.ScreenManager.AddScreen(spellbookScreen);
                            return;
                        case "Item":
                            InventoryScreen inventoryScreen = new InventoryScreen(true);
                            inventoryScreen.GearSelected += new InventoryScreen.GearSelectedHandler(inventoryScreen_GearSelected);
                            Session.ScreenManager.AddScreen(inventoryScreen);
                            return;
                        case "Defend":
                            // Defend gets no default target. Flee also starts the 700 ms flee
                            // attempt.
                            SetSkill(new CombatSkill(Skill.BaseSkills[1]));
                            return;
                        case "Flee":
                            SetSkill(new CombatSkill(Skill.BaseSkills[2]));
                            AttemptFlee();
                            return;
                        default:
                            return;
                    }
                }
            }
        }

        private void spellbookScreen_SpellSelected(Skill skill)
        {
            if (skill != null)
            {
                CombatEngine.SetSkill(new CombatSkill(skill));
                CombatEngine.SetDefaultTarget();
            }
        }

        private void inventoryScreen_GearSelected(Gear gear)
        {
            // Only gear that is an Item becomes a skill; any other gear is ignored.
            Item item = gear as Item;
            if (item != null)
            {
                CombatEngine.SetSkill(new CombatSkill(item));
                CombatEngine.SetDefaultTarget();
            }
        }

        #endregion
        #region Drawing
        /// <summary>
        /// End points of the diagonal line along which the constructor spreads each side's
        /// combatants. Index 1 is the upper end.
        /// </summary>
        static readonly Vector2[] PlayerBounds = new Vector2[] { new Vector2(639, 327), new Vector2(488, 173) };
        static readonly Vector2[] MonsterBounds = new Vector2[] { new Vector2(165, 327), new Vector2(327, 173) };
        public static void Draw(GameTime gameTime)
        {
            if (singleton == null)
            {
                return;
            }
            // The combat pass is depth-sorted, depth 0 in front (drawn last). Buttons are drawn
            // after it in a second, deferred pass.
            SpriteBatch spriteBatch = Session.ScreenManager.GetAndBeginSpriteBatchNoScale(SpriteSortMode.BackToFront,BlendState.AlphaBlend);
            // Draws combatants, selection rings, the running skill's animation and status text.
            singleton.DrawCombatEngine(gameTime);
            spriteBatch.End();
            spriteBatch = Session.ScreenManager.GetAndBeginSpriteBatchNoScale(SpriteSortMode.Deferred,null);
            singleton.DrawButtons(gameTime);
            spriteBatch.End();
        }
        private void DrawCombatEngine(GameTime gameTime)
        {
            foreach (Combatant c in players)
            {
                c.Draw(gameTime);
            }
            foreach (Combatant c in monsters)
            {
                c.Draw(gameTime);
            }
            DrawSelectionSprites(gameTime);
            if (currentSkill != null && currentSkill.IsCalculated && currentSkill.AnimationScript != null)
            {
                currentSkill.AnimationScript.Draw(gameTime);
            }
            statusAnimations.Draw(gameTime);
        }

        public int ActionListLength()
        {
            return actionList.Length;
        }

        /// <summary>
        /// Buttons are drawn at the positions BoxPositions gives. Labels are centred within the
        /// texture width minus 13 and shifted 5 pixels right. Gold marks the highlighted target
        /// button and wins over gray, which marks disabled buttons.
        /// </summary>
        private void DrawButtons(GameTime gameTime)
        {
            SpriteBatch spriteBatch = Session.ScreenManager.SpriteBatch;
            Color textColor = Color.Gold;
            Rectangle sourceScale = new Rectangle(0, 0,buttonTexture.Width - 13, buttonTexture.Height);
            if (leftBoxStrings != null)
            {
                Vector2[] leftBoxPositions = LeftBoxPositions();
                for (int i = 0; i < leftBoxPositions.Length; i++)
                {
                    spriteBatch.Draw(buttonTexture, leftBoxPositions[i], Color.White);
                    if(boxHighlighted && highlightedBoxLeft && i == highlightedBox)
                    {
                        Fonts.DrawCenteredScaledText(spriteBatch, Fonts.ButtonNamesFont, leftBoxStrings[i], leftBoxPositions[i] + Vector2.UnitX * 5, sourceScale, textColor);
                    }
                    else if(leftBoxesDisabled[i])
                    {
                        Fonts.DrawCenteredScaledText(spriteBatch, Fonts.ButtonNamesFont, leftBoxStrings[i], leftBoxPositions[i] + Vector2.UnitX * 5, sourceScale, Color.Gray);
                    }
                    else
                    {
                        Fonts.DrawCenteredScaledText(spriteBatch, Fonts.ButtonNamesFont, leftBoxStrings[i], leftBoxPositions[i] + Vector2.UnitX * 5, sourceScale);
                    }
                }
            }
            if (rightBoxStrings != null)
            {
                Vector2[] rightBoxPositions = RightBoxPositions();
                for (int i = 0; i < rightBoxPositions.Length; i++)
                {
                    spriteBatch.Draw(buttonTexture, rightBoxPositions[i], Color.White);
                    if (boxHighlighted && !highlightedBoxLeft && i == highlightedBox)
                    {
                        Fonts.DrawCenteredScaledText(spriteBatch, Fonts.ButtonNamesFont, rightBoxStrings[i], rightBoxPositions[i] + Vector2.UnitX * 5, sourceScale, textColor);
                    }
                    else if(rightBoxesDisabled[i])
                    {
                        Fonts.DrawCenteredScaledText(spriteBatch, Fonts.ButtonNamesFont, rightBoxStrings[i], rightBoxPositions[i] + Vector2.UnitX * 5, sourceScale, Color.Gray);
                    }
                    else
                    {
                        Fonts.DrawCenteredScaledText(spriteBatch, Fonts.ButtonNamesFont, rightBoxStrings[i], rightBoxPositions[i] + Vector2.UnitX * 5, sourceScale);
                    }
                }
            }
        }
        #endregion
    }
}
