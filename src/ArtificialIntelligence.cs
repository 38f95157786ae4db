using System;
using System.Collections.Generic;
using System.Linq;
using InfiniteCave.GameData;
using Newtonsoft.Json;

namespace InfiniteCave
{
    /// <summary>
    /// Artificial Intelligence that controls one specific character.
    /// Meant for supplying Combat Skills to the combat engine.
    /// </summary>
    public abstract class ArtificialIntelligence
    {
        //The combatant this AI is governing
        private Combatant combatant;

        /// <summary>
        /// Decides what action to use for the current combatant, and builds the
        /// CombatSkill to be used with the combat engine by the combatant.
        /// </summary>
        /// <returns>CombatSkill object that is the action chosen by the AI.</returns>
        public abstract CombatSkill ChooseAction();

        /// <summary>
        /// The character being governed by this AI.
        /// </summary>
        public Combatant Combatant
        {
            get { return combatant; }
            set { combatant = value; }
        }

        /// <summary>
        /// Generates a list of skills that the combatant can use
        /// in the battle.
        /// </summary>
        /// <returns></returns>
        public List<Skill> PossibleSkills()
        {
            List<Skill> skills = new List<Skill>();
            foreach (Skill s in combatant.Character.Skills)
            {
                if (CombatEngine.IsSkillUsable(combatant, s))
                {
                    skills.Add(s);
                }
            }
            return skills;
        }

    }
    
    /// <summary>
    /// Artificial Intelligence that controls one specific character.
    /// Meant for supplying Combat Skills to the combat engine.
    /// </summary>
    public class MultiplayerArtificialIntelligence : ArtificialIntelligence
    {
        public MultiplayerArtificialIntelligence()
        {

        }

        /// <summary>
        /// Decides what action to use for the current combatant, and builds the
        /// CombatSkill to be used with the combat engine by the combatant.
        /// </summary>
        /// <returns>CombatSkill object that is the action chosen by the AI.</returns>
        public override CombatSkill ChooseAction()
        {
            CombatEngine.RunStoredMove();
            return null;
        }

    }

    /// <summary>
    /// Artificial Intelligence that controls one specific character.
    /// Meant for supplying Combat Skills to the combat engine.
    /// </summary>
    public class RandomArtificialIntelligence : ArtificialIntelligence
    {
        //Random number generator for this AI
        Random random;
        int startSeed;

        public RandomArtificialIntelligence(int seed)
        {
            random = new Random(seed);
            startSeed = seed;
        }

        /// <summary>
        /// Decides what action to use for the current combatant, and builds the
        /// CombatSkill to be used with the combat engine by the combatant.
        /// </summary>
        /// <returns>CombatSkill object that is the action chosen by the AI.</returns>
        public override CombatSkill ChooseAction()
        {
            List<Skill> skills = PossibleSkills();
            // With no usable skill, the base skill at index 4 is used instead.
            Skill useSkill = skills.Count > 0 ? skills[random.Next(skills.Count)] : Skill.BaseSkills[4];
            
            CombatSkill combatSkill = new CombatSkill(useSkill);
            combatSkill.User = Combatant;
            for(int a=0;a<combatSkill.TotalTargets();a++)
            {
                CombatEngine.GeneratePossibleTargets(combatSkill.NextTargetType());
                // Picks one random target for each target level in order; an empty PossibleTargets
                // list makes Next(0) return 0 and the index throw.
                combatSkill.NextTarget(CombatEngine.PossibleTargets[random.Next(CombatEngine.PossibleTargets.Count)]);
            }
            return combatSkill;
        }
    }

    /// <summary>
    /// Artificial Intelligence that controls one specific character.
    /// Meant for supplying Combat Skills to the combat engine.
    /// </summary>
    public class ReplayArtificialIntelligence : ArtificialIntelligence
    {
        public struct TurnChoice
        {
            //The skill chosen
            public int skillChoice;
            //The target chosen
            public int targetChoice;

            public TurnChoice(int skillChoice, int targetChoice)
            {
                this.skillChoice = skillChoice;
                this.targetChoice = targetChoice;
            }
            
        }

        //Turn in this battle
        int turn;
        //Turns to perform.
        TurnChoice[] turnChoices;
        
        /// <summary>
        /// General constructor taking in turn choices.
        /// </summary>
        /// <param name="turnChoices">Saved turn choices to replay.</param>
        public ReplayArtificialIntelligence(TurnChoice[] turnChoices)
        {
            turn = 0;
            this.turnChoices = turnChoices;
        }

        /// <summary>
        /// Decides what action to use for the current combatant, and builds the
        /// CombatSkill to be used with the combat engine by the combatant.
        /// </summary>
        /// <returns>CombatSkill object that is the action chosen by the AI.</returns>
        public override CombatSkill ChooseAction()
        {
            // Each call consumes one saved turn, so there must be at least one entry per decision
            // this AI makes.
            if(turn >= turnChoices.Length)
            {
                throw new Exception("Not enough saved turns to replay combat.");
            }
            List<Skill> skills = PossibleSkills();
            // The stored indices are positions in the current usable-skill and target lists, so
            // replay only matches when those lists come out the same as when recorded. The same
            // target index is reused for every target level.
            Skill useSkill = skills.Count > 0 ? skills[turnChoices[turn].skillChoice] : Skill.BaseSkills[4];
            CombatSkill combatSkill = new CombatSkill(useSkill);
            combatSkill.User = Combatant;
            for (int a = 0; a < combatSkill.TotalTargets(); a++)
            {
                CombatEngine.GeneratePossibleTargets(combatSkill.NextTargetType());
                combatSkill.NextTarget(CombatEngine.PossibleTargets[turnChoices[turn].targetChoice]);
            }
            turn++;
            return combatSkill;
        }
    }
    
    /// <summary>
    /// Artificial Intelligence that controls one specific character.
    /// Meant for supplying Combat Skills to the combat engine.
    /// </summary>
    public class StateBasedArtificialIntelligence : ArtificialIntelligence
    {
        public class DecisionNode
        {
            public DecisionNode success;
            public DecisionNode failed;
            public Skill successSkill;
            public Skill failedSkill;
            public Decider decider;
        }

        public abstract class Decider//Base decider class for AI Decision Nodes.
        {

        }

        public abstract class BoolDecider : Decider
        {
            public abstract bool Decide(Combatant user);
        }

        public abstract class CombatantDecider : Decider
        {
            public abstract Combatant Decide(Combatant user, List<Combatant> targets, Func<Combatant, bool> boolCheck);
        }

        public class RandomDecider : BoolDecider
        {
            //Random number generator for this decider
            public Random r;
            //The chance of success for this decider.
            public double chance;

            public RandomDecider(int seed, double chance)
            {
                r = new Random(seed);
                this.chance = chance;
            }

            public override bool Decide(Combatant user)
            {
                // chance is a probability: 0 never succeeds, and 1 or above always does.
                return r.NextDouble() < chance;
            }
        }

        public class StatDecider : BoolDecider
        {
            //Statistic to base the decision on.
            public string stat;
            //Whether it should be greater or less than.
            public bool greater;
            //The value to compare against.
            public int value;

            public StatDecider(string stat, bool greater, int value)
            {
                this.stat = stat;
                this.greater = greater;
                this.value = value;
            }

            public override bool Decide(Combatant user)
            {
                int statValue = CombatEngine.StatCalculator[user, stat];
                // Strict comparison, so a stat equal to value fails in either direction.
                return greater ? statValue > value : statValue < value;
            }
        }

        public class EqualityDecider : CombatantDecider
        {
            //If the decider should select the combatant with the
            //highest or lowest statistic.
            public bool greaterThan;

            //What statistic the decider is checking.
            public string stat;

            public EqualityDecider(int seed, bool greaterThan, string stat)
            {
                this.greaterThan = greaterThan;
                this.stat = stat;
            }

            public override Combatant Decide(Combatant user, List<Combatant> targets, Func<Combatant, bool> boolCheck)
            {
                List<Combatant> possibleChoices = targets;
                if(boolCheck != null)
                {
                    List<Combatant> subList = new List<Combatant>();
                    foreach(Combatant c in targets)
                    {
                        if(boolCheck(c))
                        {
                            subList.Add(c);
                        }
                    }
                    possibleChoices = subList;
                }
                if (possibleChoices.Count == 0)
                {
                    return null;
                }
                else
                {
                    // Ties keep the earliest combatant, because only a strictly better stat
                    // replaces the current choice.
                    int currentMax = greaterThan ? int.MinValue : int.MaxValue;
                    int currentIndex = 0;
                    for(int a=0;a<possibleChoices.Count;a++)
                    {
                        int statValue = CombatEngine.StatCalculator[possibleChoices[a], this.stat];
                        if ((greaterThan ? statValue > currentMax : statValue < currentMax))
                        {
                            currentMax = statValue;
                            currentIndex = a;
                        }
                    }
                    return possibleChoices[currentIndex];
                }
            }
        }
        
        //Random for choosing within skills
        Random random;
        //The base node of the state based script
        //where AI starts off when parsing the script.
        DecisionNode baseNode;
        
        /// <summary>
        /// General constructor taking in a random number generator seed and
        /// the base decision node.
        /// </summary>
        /// <param name="seed">Seed for the random number generator.</param>
        /// <param name="decisionNode">The node the decision tree starts from.</param>
        public StateBasedArtificialIntelligence(int seed, DecisionNode decisionNode)
        {
            random = new Random(seed);
            baseNode = decisionNode;
        }

        public DecisionNode BaseNode
        {
            get
            {
                return baseNode;
            }

            set
            {
                baseNode = value;
            }
        }

        /// <summary>
        /// Decides what action to use for the current combatant, and builds the
        /// CombatSkill to be used with the combat engine by the combatant.
        /// </summary>
        /// <returns>CombatSkill object that is the action chosen by the AI.</returns>
        public override CombatSkill ChooseAction()
        {
            List<Skill> skills = PossibleSkills();
            if (skills.Count == 0)
            {
                Skill useSkill = Skill.BaseSkills[4];
                CombatSkill defaultCombatSkill = new CombatSkill(useSkill);
                defaultCombatSkill.User = Combatant;
                return defaultCombatSkill;
            }
            //Parsing the tree
            Skill movingSkill = null;
            DecisionNode movingNode = baseNode;
            CombatSkill combatSkill = null;
            // Walks the tree until a node yields a skill or a branch runs out. A node holding a
            // skill on the taken side ends the walk; otherwise it follows the child node.
            while (combatSkill == null && movingNode != null)
            {
                //Checking percentage decision
                if (movingNode.decider is BoolDecider)
                {
                    if ((movingNode.decider as BoolDecider).Decide(Combatant))
                    {
                        if (movingNode.successSkill != null)
                        {
                            movingSkill = movingNode.successSkill;
                        }
                        else
                        {
                            movingNode = movingNode.success;
                        }
                    }
                    else
                    {
                        if (movingNode.failedSkill != null)
                        {
                            movingSkill = movingNode.failedSkill;
                        }
                        else
                        {
                            movingNode = movingNode.failed;
                        }
                    }
                    if (movingSkill != null)
                    {
                        combatSkill = new CombatSkill(movingSkill);
                        combatSkill.User = Combatant;
                        for (int a = 0; a < combatSkill.TotalTargets(); a++)
                        {
                            CombatEngine.GeneratePossibleTargets(combatSkill.NextTargetType());
                            combatSkill.NextTarget(CombatEngine.PossibleTargets[random.Next(CombatEngine.PossibleTargets.Count)]);
                        }
                    }
                }//targetting decider
                else if (movingNode.decider is CombatantDecider)
                {
                    CombatantDecider combatantDecider = movingNode.decider as CombatantDecider;
                    List<Combatant> targets;
                    // Candidates come from the success skill's first target type when it has one;
                    // otherwise every combatant in the stat calculator is considered.
                    if (movingNode.successSkill != null &&
                        movingNode.successSkill.GetMainActive().TargetTypes.Count > 0)
                    {
                        CombatEngine.GeneratePossibleTargets(new CombatSkill(movingNode.successSkill)
                            {
                                User = Combatant
                            }.NextTargetType());
                        targets = CombatEngine.PossibleTargets;
                    }
                    else
                    {
                        targets = CombatEngine.StatCalculator.Combatants;
                    }
                    Combatant choice = combatantDecider.Decide(Combatant, targets, null);
                    if (choice == null)
                    {
                        if (movingNode.failedSkill != null)
                        {
                            movingSkill = movingNode.failedSkill;
                        }
                        else
                        {
                            movingNode = movingNode.failed;
                        }
                    }
                    else
                    {
                        if (movingNode.successSkill != null)
                        {
                            movingSkill = movingNode.successSkill;
                        }
                        else
                        {
                            movingNode = movingNode.success;
                        }
                    }
                    if (movingSkill != null)
                    {
                        combatSkill = new CombatSkill(movingSkill);
                        combatSkill.User = Combatant;
                        // A found choice fills only the first target level; with no choice every
                        // level is picked at random.
                        if (choice == null)
                        {
                            for (int a = 0; a < combatSkill.TotalTargets(); a++)
                            {
                                CombatEngine.GeneratePossibleTargets(combatSkill.NextTargetType());
                                combatSkill.NextTarget(CombatEngine.PossibleTargets[random.Next(CombatEngine.PossibleTargets.Count)]);
                            }
                        }
                        else
                        {
                            combatSkill.NextTarget(choice);
                        }
                    }
                }
                else
                {
                    // A node with a decider of neither kind ends the walk, leading to the random
                    // fallback below.
                    break;
                }
            }
            // If the walk ends without a skill, a random usable skill with random targets is used.
            if (combatSkill == null)
            {
                Skill useSkill = skills[random.Next(skills.Count)];
                combatSkill = new CombatSkill(useSkill);
                combatSkill.User = Combatant;
                for (int a = 0; a < combatSkill.TotalTargets(); a++)
                {
                    CombatEngine.GeneratePossibleTargets(combatSkill.NextTargetType());
                    combatSkill.NextTarget(CombatEngine.PossibleTargets[random.Next(CombatEngine.PossibleTargets.Count)]);
                }
            }
            return combatSkill;
        }
    }

    /// <summary>
    /// Artificial Intelligence that controls one specific character.
    /// Meant for supplying Combat Skills to the combat engine.
    /// </summary>
    public class WeightedArtificialIntelligence : ArtificialIntelligence
    {
        //Random number generator for this AI
        Random random;

        //The weightings for each particular skill.
        Dictionary<Skill, int> weights;

        public WeightedArtificialIntelligence(int seed, Dictionary<Skill, int> weights)
        {
            random = new Random(seed);
            this.weights = weights;
        }
        
        /// <summary>
        /// Decides what action to use for the current combatant, and builds the
        /// CombatSkill to be used with the combat engine by the combatant.
        /// </summary>
        /// <returns>CombatSkill object that is the action chosen by the AI.</returns>
        public override CombatSkill ChooseAction()
        {
            List<Skill> skills = PossibleSkills();
            Skill useSkill;
            if (skills.Count == 0)
            {
                useSkill = Skill.BaseSkills[4];
            }
            else
            {
                int[] weightings = new int[skills.Count];
                for (int a = 0; a < skills.Count; a++)
                {
                    // Every usable skill must have an entry in weights, or the dictionary lookup
                    // throws KeyNotFoundException.
                    weightings[a] = weights[skills[a]];
                }
                useSkill = skills[GeneratorHelper.WeightedPick(weightings, random)];
            }
            CombatSkill combatSkill = new CombatSkill(useSkill);
            combatSkill.User = Combatant;
            for (int a = 0; a < combatSkill.TotalTargets(); a++)
            {
                CombatEngine.GeneratePossibleTargets(combatSkill.NextTargetType());
                combatSkill.NextTarget(CombatEngine.PossibleTargets[random.Next(CombatEngine.PossibleTargets.Count)]);
            }
            return combatSkill;
        }
    }
}
