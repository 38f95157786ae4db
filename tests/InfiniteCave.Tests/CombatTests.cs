using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using InfiniteCave;
using InfiniteCave.GameData;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace InfiniteCave.Tests
{
    /// <summary>
    /// Fights of a new game of the real game, started from walking on the first cave floor's
    /// random combat and played through the combat engine's buttons and keys: attack, skill,
    /// item, flee, then victory with its rewards and level-up, and defeat with its autosave.
    /// </summary>
    [Collection("Game")]
    public class CombatTests : GameSessionTest
    {
        /// <summary>
        /// The game's audio manager, set aside while the fights run without music: MonoGame stops
        /// its sound system for the whole process when another test's game is disposed, and a
        /// song played after that throws.
        /// </summary>
        private static readonly FieldInfo audioManagerField = typeof(AudioManager).GetField("audioManager", BindingFlags.NonPublic | BindingFlags.Static);
        private readonly object audioManager;

        /// <summary>
        /// Centres of the five action buttons on the right, top to bottom: Attack, Skill (Spell for
        /// magic users), Item, Defend, Flee.
        /// </summary>
        private static readonly Point AttackButton = new Point(744, 56);
        private static readonly Point SkillButton = new Point(744, 119);
        private static readonly Point ItemButton = new Point(744, 182);
        private static readonly Point DefendButton = new Point(744, 246);
        private static readonly Point FleeButton = new Point(744, 309);

        public CombatTests(GameFixture fixture) : base(fixture)
        {
            audioManager = audioManagerField.GetValue(null);
            audioManagerField.SetValue(null, null);

            // A new game with the first quest (which asks for nothing) completed and its dialogues
            // closed, until the second quest has started.
            AddNewGame();
            SettleInTown();
        }

        public override void Dispose()
        {
            base.Dispose();
            audioManagerField.SetValue(null, audioManager);
        }

        #region Helpers

        /// <summary>
        /// Whether a player waits for an action on the fight's screen.
        /// </summary>
        private bool IsPlayerChoosing
        {
            get
            {
                return CombatEngine.IsActive && Top is GameplayScreen && CombatEngine.IsPlayersTurn() &&
                    CombatEngine.HighlightedCombatant != null && CombatEngine.GetSkill() == null;
            }
        }

        /// <summary>
        /// Runs frames until a player waits for an action, and one more, in which the action
        /// buttons are laid out; false if no player came to choose.
        /// </summary>
        private bool RunUntilPlayerChooses()
        {
            if (!RunUntil(() => IsPlayerChoosing || !CombatEngine.IsActive))
            {
                return false;
            }
            Frame();
            return true;
        }

        /// <summary>
        /// Runs frames until the condition holds; false if it never did.
        /// </summary>
        private bool RunUntil(Func<bool> condition, int maximumFrames = 20000)
        {
            for (int i = 0; i < maximumFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                Frame();
            }
            return condition();
        }

        /// <summary>
        /// Runs the fight until the given player is to choose; the other players defend.
        /// </summary>
        private Combatant TurnOf(Func<Combatant, bool> isWanted)
        {
            for (int turn = 0; turn < 50; turn++)
            {
                Assert.True(RunUntilPlayerChooses());
                if (isWanted(CombatEngine.HighlightedCombatant))
                {
                    return CombatEngine.HighlightedCombatant;
                }
                Tap(DefendButton);
            }
            throw new InvalidOperationException("The player never had a turn.");
        }

        /// <summary>
        /// The first cave floor's random combat, with the given flee chance.
        /// </summary>
        private RandomCombat FloorCombat(int fleeProbability = 30)
        {
            RandomCombat randomCombat = MapGenerator.GenerateMap(1, 1, true, fixture.Content, 7).RandomCombat;
            randomCombat.FleeProbability = fleeProbability;
            return randomCombat;
        }

        /// <summary>
        /// Starts a random fight as walking does: a step long enough that the encounter check
        /// cannot miss. The ad stand-in is not running in the tests, so the banner is left alone.
        /// </summary>
        private void WalkIntoFight(RandomCombat randomCombat)
        {
            bool adEnabled = InfiniteCaveGame.AdEnabled;
            InfiniteCaveGame.AdEnabled = true;
            try
            {
                Assert.True(Session.CheckForRandomCombat(randomCombat, 1, 1e9, 1e9));
            }
            finally
            {
                InfiniteCaveGame.AdEnabled = adEnabled;
            }
            Assert.True(CombatEngine.IsActive);
        }

        /// <summary>
        /// The skill the action selects, and its single target, once the target menu is up.
        /// </summary>
        private Combatant ChosenTarget
        {
            get { return CombatEngine.GetSkill().Targets[0][0]; }
        }

        /// <summary>
        /// Confirms the chosen target with Ok and runs until the skill has finished.
        /// </summary>
        private void ConfirmAndFinish()
        {
            CombatSkill skill = CombatEngine.GetSkill();
            Press(Keys.Enter);
            Assert.True(skill.IsStarted);
            Assert.True(RunUntil(() => skill.IsCompleted && CombatEngine.GetSkill() != skill));
        }

        /// <summary>
        /// Presses Ok (Retry) until the game over screen leaves: it waits for its save thread.
        /// </summary>
        private bool PressUntilGone()
        {
            for (int i = 0; i < 300 && Top is GameOverScreen; i++)
            {
                Press(Keys.Enter);
                System.Threading.Thread.Sleep(10);
            }
            return !(Top is GameOverScreen);
        }

        #endregion

        #region The player's turn

        [Fact]
        public void AnAttackLowersItsTargetsCHP()
        {
            WalkIntoFight(FloorCombat());
            TurnOf(player => true);

            Tap(AttackButton);
            Combatant target = ChosenTarget;
            Assert.Contains(target, CombatEngine.Monsters);
            int hitPoints = target.CurrentStatus["CHP"];

            ConfirmAndFinish();
            Assert.True(target.CurrentStatus["CHP"] < hitPoints);
        }

        [Fact]
        public void ASkillPaysItsCostAndAppliesItsEffect()
        {
            // The mage's levels bring spells of its skill sets: the first one aimed at one enemy.
            Player mage = Session.Party.Players.Single(player => player.CharacterClass.Name == "Mage");
            LevelDescription choice = null;
            for (int level = 2; choice == null && level < 40; level++)
            {
                mage.CharacterLevel = level;
                List<LevelDescription> choices = LevelGenerator.GenerateLevelDescriptions(mage);
                choice = choices.FirstOrDefault(c => c.NewSkill.MainActive != -1
                    && c.NewSkill.GetMainActive().TargetTypes.Count == 1 && c.NewSkill.GetMainActive().TargetTypes[0].Contains("!= [PTY]"));
                LevelGenerator.AddLevel(choice ?? choices[0], mage);
            }
            Session.RecalculateStats();
            Skill spell = choice.NewSkill;

            WalkIntoFight(FloorCombat());
            Combatant caster = TurnOf(player => player.Character == mage);
            int cost = CombatEngine.EvaluateCost(caster, spell.GetMainActive());
            int magic = caster.CurrentStatus["CMP"];
            Assert.True(cost > 0);

            // The spell book hands the spell to the fight, which aims it at a monster.
            Tap(SkillButton);
            SkillScreen skillScreen = Assert.IsType<SkillScreen>(Top);
            for (int i = skillScreen.GetDataList().IndexOf(spell); i > 0; i--)
            {
                Press(Keys.Down);
            }
            Press(Keys.Enter);
            Assert.True(skillScreen.IsExiting);
            Assert.Same(spell, CombatEngine.GetSkill().BaseSkill);
            Combatant target = ChosenTarget;
            int hitPoints = target.CurrentStatus["CHP"];

            ConfirmAndFinish();
            Assert.Equal(magic - cost, caster.CurrentStatus["CMP"]);
            Assert.True(target.CurrentStatus["CHP"] < hitPoints);
        }

        [Fact]
        public void AnItemIsUsedUp()
        {
            Gear potion = GearGenerator.GenerateGear("GearSpaces\\ItemSpaces\\Potions", 1, 0);
            Assert.IsType<Item>(potion);
            Session.Party.AddToInventory(potion, 2);

            WalkIntoFight(FloorCombat());
            Combatant user = TurnOf(player => true);

            // The potions list hands the potion to the fight, which aims it at a party member.
            Tap(ItemButton);
            InventoryScreen inventoryScreen = Assert.IsType<InventoryScreen>(Top);
            Press(Keys.Enter);
            Assert.True(inventoryScreen.IsExiting);
            Assert.Same(potion, CombatEngine.GetSkill().UsedItem);
            Assert.Contains(ChosenTarget, CombatEngine.Players);

            ConfirmAndFinish();
            Assert.Equal(1, Session.Party.Inventory.Single(entry => potion.Equals(entry.Content)).Count);
        }

        [Fact]
        public void AFleeEndsTheFight()
        {
            WalkIntoFight(FloorCombat(100));
            Combatant player = TurnOf(p => true);

            // The attempt and the escape each pause (0.7 s and 1 s) before the fight ends.
            Tap(FleeButton);
            Assert.True(RunUntil(() => !CombatEngine.IsActive, 120));

            // Back on the map, with the fight's status kept.
            Frame();
            Assert.IsType<GameplayScreen>(Top);
            Assert.Equal(player.CurrentStatus["CHP"], player.Character.CurrentStatus["CHP"]);
        }

        #endregion

        #region Victory and defeat

        [Fact]
        public void VictoryHandsOutTheRewardsOnceAndRaisesALevel()
        {
            Party party = Session.Party;
            foreach (Player player in party.Players)
            {
                player.Experience = player.ExperienceForNextLevel - 1;
            }
            int gold = party.PartyGold;

            // Monsters one hit from falling; the players attack until the last one falls.
            WalkIntoFight(FloorCombat());
            CombatEngine.Monsters.ForEach(monster => monster.CurrentStatus["CHP"] = 1);
            while (CombatEngine.IsActive)
            {
                Assert.True(RunUntilPlayerChooses());
                if (CombatEngine.IsActive)
                {
                    Tap(AttackButton);
                    ConfirmAndFinish();
                }
            }
            Frame();
            RewardsScreen rewardsScreen = Assert.IsType<RewardsScreen>(Top);

            // A save gives the rewards first; closing the screen then gives nothing more.
            rewardsScreen.GiveRewards();
            int rewardedGold = party.PartyGold;
            int[] experience = party.Players.Select(player => player.Experience).ToArray();
            Assert.True(rewardedGold > gold);
            Press(Keys.Enter);
            Assert.Equal(rewardedGold, party.PartyGold);
            Assert.Equal(experience, party.Players.Select(player => player.Experience).ToArray());

            // Every player went up a level and chooses it on the level-up screen.
            Assert.All(party.Players, player => Assert.Equal(2, player.CharacterLevel));
            Assert.IsType<LevelUpScreen>(Top);
            for (int i = 0; i < party.Players.Count; i++)
            {
                Press(Keys.Enter);
            }
            Frame();
            Assert.All(party.Players, player => Assert.Single(player.LevelingOrder.Levels));
            Assert.DoesNotContain(screenManager.GetScreens(), screen => screen is LevelUpScreen && !screen.IsExiting);
        }

        [Fact]
        public void DefeatSavesThroughGameOverScreensThreadAndRetryRestoresTheSave()
        {
            Party party = Session.Party;
            party.Players[0].CurrentStatus["CHP"] = 33;

            // Players one hit from falling defend until the last one falls.
            WalkIntoFight(FloorCombat());
            CombatEngine.Players.ForEach(player => player.CurrentStatus["CHP"] = 1);
            while (CombatEngine.IsActive)
            {
                Assert.True(RunUntilPlayerChooses());
                if (CombatEngine.IsActive)
                {
                    Tap(DefendButton);
                }
            }
            Frame();
            Assert.IsType<GameOverScreen>(Top);

            // Retry is taken once the thread has written the autosave; it loads that save, made
            // with the status from before the fight.
            Assert.True(PressUntilGone());
            Assert.True(RunUntil(() => Top is GameplayScreen && Session.IsActive && Session.Party != party, 600));
            Assert.Equal(33, Session.Party.Players[0].CurrentStatus["CHP"]);
            Assert.All(Session.Party.Players, player => Assert.True(player.CurrentStatus["CHP"] > 0));
        }

        #endregion

        #region The rules a fight rests on

        /// <summary>
        /// Runs a skill of the given script for the user through the skill calculator, as the
        /// fight does, without animating.
        /// </summary>
        private static CombatSkill Calculate(Combatant user, List<BattleEffect> battleEffects, params string[] script)
        {
            CombatSkill skill = new CombatSkill(new ActiveSkill { SkillScript = script.ToList(), OriginSkill = new Skill() }) { User = user };
            SkillCalculator.CalculateSkill(battleEffects, skill, CombatEngine.StatCalculator, new List<ReactiveEffect>(), new List<BattleEffect>(), false, 1);
            return skill;
        }

        [Fact]
        public void ALoneMonsterStandsBetweenTheMonsterBounds()
        {
            RandomCombat randomCombat = FloorCombat();
            randomCombat.MonsterCountRange = new Int32Range(1, 1);
            WalkIntoFight(randomCombat);

            Assert.Equal(new Vector2(246, 250), Assert.Single(CombatEngine.Monsters).Position);
        }

        [Fact]
        public void SetEffectChangesTheNamedEffectOnItsTargetOnly()
        {
            WalkIntoFight(FloorCombat());
            Combatant user = CombatEngine.Players[0];
            BattleEffect usersMark = new BattleEffect { Name = "Mark", MainTarget = user, BaseEffect = new SkillEffect(), LookupValues = new Dictionary<string, double>() };
            BattleEffect othersMark = new BattleEffect { Name = "Mark", MainTarget = CombatEngine.Players[1], BaseEffect = new SkillEffect(), LookupValues = new Dictionary<string, double>() };

            Calculate(user, new List<BattleEffect> { usersMark, othersMark }, "Apply:'SetEffect' Name:'Mark' Target:'Self' Lookup:'Power:5'");
            Assert.Equal(5, usersMark.LookupValues["Power"]);
            Assert.Empty(othersMark.LookupValues);
        }

        [Fact]
        public void AHealRevivesAFallenMemberAndItsAnimationsStillPlay()
        {
            WalkIntoFight(FloorCombat());
            Combatant fallen = CombatEngine.Players[0];
            fallen.CurrentStatus["CHP"] = 0;
            fallen.IsDeadOrDying = true;

            // The wait after the heal waits for its own animation, after the revival's commands.
            AnimationScript script = Calculate(fallen, new List<BattleEffect>(),
                "Apply:'StatDelta' Target:'Self' Stat:'CHP' Amount:'10'", "Animate:'Idle' Combatants:'Self' Wait").AnimationScript;
            Assert.False(fallen.IsDeadOrDying);
            GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));
            int frames = 0;
            while (!script.Update(frame) && ++frames < 1000)
            {
            }
            Assert.True(frames < 1000);
            Assert.Equal("Idle", fallen.DefaultAnimationName);

            // The log of a fall and a revival stands the member up again; an overlay is drawn.
            fallen.DefaultAnimationName = "Die";
            List<string> log = new AnimationScript(new List<List<string>> { new List<string> { "SetDeath,0,true", "SetDeath,0,false" } },
                new List<Combatant> { fallen }).GenerateTextOutput();
            Assert.Equal(2, log.Count);
            Assert.Equal("Idle", fallen.DefaultAnimationName);
            Assert.Equal(Color.White, new BattleAnimation(0, 0, Vector2.Zero).animation.Color);
        }

        [Fact]
        public void AnOpponentsStoredMovesKeepTheirOrderWhileASkillRuns()
        {
            WalkIntoFight(FloorCombat());
            TurnOf(player => true);
            Tap(AttackButton);
            Assert.NotNull(CombatEngine.GetSkill());

            CombatEngine.MultiplayerTurn(0, 0);
            CombatEngine.MultiplayerTurn(1, 0);
            CombatEngine.RunStoredMove();
            object engine = typeof(CombatEngine).GetField("singleton", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.Equal(new List<int> { 0, 1 }, typeof(CombatEngine).GetField("storedSkills", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(engine));
        }

        [Fact]
        public void NoTurnIsPredictedWhenNoOneCanAct()
        {
            WalkIntoFight(FloorCombat());
            List<Combatant> combatants = CombatEngine.StatCalculator.Combatants;
            TurnList turnList = new TurnList(combatants, 1);
            combatants.ForEach(combatant => combatant.IsDeadOrDying = true);

            Assert.Equal(int.MaxValue, turnList.Update(CombatEngine.StatCalculator, combatants));
            Assert.Null(turnList.CurrentTurn());
        }

        [Fact]
        public void ASkillTargetsAsItsOwnActivePartSays()
        {
            ActiveSkill second = new ActiveSkill { TargetTypes = { "1", "1" } };
            Skill skill = new Skill { ActiveSkills = { new ActiveSkill { TargetTypes = { "1" } }, second }, MainActive = 0 };
            second.OriginSkill = skill;

            CombatSkill combatSkill = new CombatSkill(second);
            combatSkill.NextTarget(null);
            Assert.False(combatSkill.FinishedTargets());
            Assert.Equal(2, combatSkill.TotalTargets());
        }

        [Fact]
        public void AStatRisingTowardsAThresholdMeetsItLater()
        {
            // 10 rising by 5 a turn reaches 20 or more in 2 turns, more than 20 in 2.2.
            Assert.Equal(2, CombatEngine.TimeUntilMet(10, "meq", 20, 5));
            Assert.Equal(2.2, CombatEngine.TimeUntilMet(10, "more", 20, 5), 9);
        }

        #endregion
    }
}
