using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Shows and hands out the experience, gold and gear earned by a combat or a quest. The
    /// rewards are given once: when the screen is closed, or earlier when Session.SaveSession
    /// calls GiveRewards before saving. Players whose experience took them up a level choose
    /// their levels on the LevelUpScreen that opens when this screen closes.
    /// </summary>
    class RewardsScreen : DialogueScreen
    {
        /// <summary>
        /// What the rewards were earned by.
        /// </summary>
        public enum RewardScreenMode
        {
            Quest,
            Combat
        }

        #region Fields

        private RewardScreenMode mode;
        private int experience;
        private int gold;
        private List<Gear> gear;

        /// <summary>
        /// Whether the rewards have been given.
        /// </summary>
        private bool rewardsGiven;

        private readonly Vector2 textPosition = new Vector2(120, 120);
        private readonly Vector2 gearPosition = new Vector2(120, 220);

        /// <summary>
        /// Gear rows shown, and the pitch between them.
        /// </summary>
        private const int maximumGearRows = 5;
        private const int gearRowSpacing = 38;

        #endregion

        #region Initialization

        /// <summary>
        /// Creates the screen for the rewards of a combat or quest.
        /// </summary>
        public RewardsScreen(RewardScreenMode mode, int experience, int gold, List<Gear> gear)
        {
            this.mode = mode;
            this.experience = experience;
            this.gold = gold;
            this.gear = gear ?? new List<Gear>();
            TitleText = mode == RewardScreenMode.Quest ? "Quest Rewards" : "Victory";
        }

        #endregion

        #region Rewards

        /// <summary>
        /// Gives the rewards to the party; does nothing if they were already given. The gold goes
        /// to the party, the experience to each living player (raising CharacterLevel while it
        /// reaches the next level), the gear into the inventory.
        /// </summary>
        public void GiveRewards()
        {
            if (rewardsGiven || Session.Party == null)
            {
                return;
            }
            rewardsGiven = true;

            Party party = Session.Party;
            party.PartyGold += gold;

            foreach (Player player in party.Players)
            {
                if (player.IsDeadOrDying)
                {
                    continue;
                }

                player.Experience += experience;

                // The level choices are made on the level-up screen; here only the level rises.
                while (player.Experience >= player.ExperienceForNextLevel)
                {
                    player.CharacterLevel++;
                }
            }

            foreach (Gear reward in gear)
            {
                party.AddToInventory(reward, 1);
            }

            // Out of combat the party's stats are calculated afresh (as after fleeing a fight).
            Session.RecalculateStats();
        }

        /// <summary>
        /// Gives the rewards, closes the screen and opens the level-up screen for the players
        /// whose levels outnumber their level choices (the rule LoadingScreen uses).
        /// </summary>
        private void Close()
        {
            GiveRewards();
            ExitScreen();

            List<Player> leveledUpPlayers = Session.Party.Players
                .Where(player => player.LevelingOrder.Levels.Count + 1 < player.CharacterLevel)
                .ToList();
            if (leveledUpPlayers.Count > 0)
            {
                ScreenManager.AddScreen(new LevelUpScreen(leveledUpPlayers));
            }
        }

        /// <summary>
        /// The rewards as lines of text.
        /// </summary>
        private List<string> GetRewardLines()
        {
            List<string> lines = new List<string>();
            if (experience > 0)
            {
                lines.Add("Experience: " + experience + " for each player standing");
            }
            if (gold > 0)
            {
                lines.Add("Gold: " + Fonts.GetGoldString(gold));
            }
            if (gear.Count > 0)
            {
                lines.Add("Gear:");
            }
            if (lines.Count == 0)
            {
                lines.Add("Nothing this time.");
            }
            return lines;
        }

        #endregion

        #region GameScreen Overrides

        /// <summary>
        /// Closes the screen, giving the rewards.
        /// </summary>
        public override void HandleInput()
        {
            if (continueBox.IsTriggered() ||
                InputManager.IsActionTriggered(InputManager.Action.Ok) ||
                InputManager.IsActionTriggered(InputManager.Action.Back))
            {
                Close();
            }
        }

        /// <summary>
        /// Draws the rewards and buttons.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // The title on its plank.
            SpriteBatch spriteBatch = BeginDialogue();

            // Experience and gold, then the gear with its icons.
            Vector2 linePosition = textPosition;
            foreach (string line in GetRewardLines())
            {
                spriteBatch.DrawString(Fonts.GearInfoFont, line, linePosition, Fonts.DisplayColor);
                linePosition.Y += Fonts.GearInfoFont.LineSpacing + 10;
            }

            Vector2 rowPosition = new Vector2(gearPosition.X, Math.Max(gearPosition.Y, linePosition.Y));
            for (int i = 0; i < gear.Count && i < maximumGearRows; i++)
            {
                if (gear[i].IconTexture != null)
                {
                    spriteBatch.Draw(gear[i].IconTexture, rowPosition, Color.White);
                }
                spriteBatch.DrawString(Fonts.GearInfoFont, gear[i].Name, rowPosition + new Vector2(45, 6), Fonts.DisplayColor);
                rowPosition.Y += gearRowSpacing;
            }
            if (gear.Count > maximumGearRows)
            {
                spriteBatch.DrawString(Fonts.GearInfoFont, "and " + (gear.Count - maximumGearRows) + " more", rowPosition + new Vector2(45, 6), Fonts.DisplayColor);
            }

            // The button shows only while the screen has the focus.
            if (IsActive)
            {
                DrawButton(spriteBatch, continueText, continuePosition);
            }

            spriteBatch.End();
        }

        #endregion
    }
}
