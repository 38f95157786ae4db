/*
 * Shows a popup list of level-up choices to a queue of players, one player at a time. The choice
 * list for the front player is built on first request and cached, then dropped after each pick so
 * the next request builds it again. Each pick adds a level to the front player. Once their
 * recorded levels reach one less than their character level, their health and magic are refilled
 * and they leave the queue. The screen exits when the queue is empty, and on exit it pops the
 * level-up music it pushed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace InfiniteCave
{
    class LevelUpScreen : ListScreen<LevelDescription>
    {
        /// <summary>
        /// Players still to level up; index 0 is always the one on screen. This is the caller's own
        /// list, so SelectTriggered removing finished players changes it for the caller too.
        /// </summary>
        List<InfiniteCave.GameData.Player> leveledUpPlayers;
        /// <summary>
        /// Column offsets add up: each one is added to the previous column's X, so the level column
        /// sits 0+127+243+160 = 530 pixels right of the row start.
        /// </summary>
        const int nameColumnInterval = 0;
        const int powerColumnInterval = 127;
        const int skillColumnInterval = 243;
        const int levelColumnInterval = 160;
        readonly Vector2 spellDescriptionPosition = new Vector2(50, 333);
        private Color colorName = new Color(241, 173, 10);
        private Color colorClass = new Color(207, 130, 42);
        private Color colorText = new Color(76, 49, 8);
        ReadOnlyCollection<LevelDescription> dataList;
        protected string nameColumnText = "Skill Set";
        protected string powerColumnText = "Stat Increases";
        protected string skillColumnText = "Skill";
        protected string levelColumnText = "Level";

        public LevelUpScreen(List<InfiniteCave.GameData.Player> leveledUpPlayers)
        {
            // An empty list is rejected along with null because almost every member reads
            // leveledUpPlayers[0].
            if (leveledUpPlayers == null || leveledUpPlayers.Count <= 0)
            {
                throw new ArgumentNullException("leveledUpPlayers");
            }

            IsPopup = true;
            this.leveledUpPlayers = leveledUpPlayers;
            drawGold = false;
            // Matched by PopSingleMusic in the Exiting handler.
            AudioManager.PushMusic("LevelUp");

            Exiting += LevelUpScreen_Exiting;

            yButtonText = "Stats";
            titleText = leveledUpPlayers[0].Name + " LVL+";
        }

        private void LevelUpScreen_Exiting(object sender, EventArgs e)
        {
            AudioManager.PopSingleMusic();
        }

        public override ReadOnlyCollection<LevelDescription> GetDataList()
        {
            // Cached so repeated calls reuse one generated list. ResetLevelDescriptions clears it
            // after each pick, so the next call generates choices for whoever is now at the front.
            if (dataList == null)
                dataList = LevelGenerator.GenerateLevelDescriptions(leveledUpPlayers[0]).AsReadOnly();

            return dataList;
        }

        private void ResetLevelDescriptions()
        {
            dataList = null;
        }

        /// <summary>
        /// Empty override, so the back action does nothing on this screen.
        /// </summary>
        protected override void BackTriggered()
        {
        }

        protected override void SelectTriggered(LevelDescription choice)
        {
            LevelGenerator.AddLevel(choice, leveledUpPlayers[0]);

            // Move onto the next leveled up player once we've selected the correct number of levels
            if (leveledUpPlayers[0].LevelingOrder.Levels.Count >= leveledUpPlayers[0].CharacterLevel-1)
            {
                // Reset the player's health/magic to full once they're done leveling up
                leveledUpPlayers[0].CurrentStatus["CHP"] = leveledUpPlayers[0].CurrentStatus["MHP"];
                leveledUpPlayers[0].CurrentStatus["CMP"] = leveledUpPlayers[0].CurrentStatus["MMP"];

                // Remove this player and reset the title to the next choice
                leveledUpPlayers.RemoveAt(0);
                SelectedIndex = 0;

                // If there are no more leveled up players, exit the screen
                if (leveledUpPlayers.Count == 0)
                {
                    ExitScreen();
                    Session.RecalculateStats();
                    // Returning here skips the title update below, which would read index 0 of the
                    // now empty list. Stats are recalculated before returning because the
                    // recalculation at the end of the method is also skipped.
                    return;
                }

                titleText = leveledUpPlayers[0].Name + " LVL+";
            }
            else // Move onto the next level choice if we haven't added enough yet
            {
                SelectedIndex = 0;
            }

            // Clear the selection list in either case
            ResetLevelDescriptions();

            // Recalculate stats on all levels picked
            Session.RecalculateStats();

        }

        protected override void ButtonYPressed(LevelDescription choice)
        {
            // Pushes a StatisticsScreen on top for the current player and the highlighted choice.
            ScreenManager.AddScreen(new StatisticsScreen(leveledUpPlayers[0], choice));
        }

        public override void HandleInput()
        {
            // When the main menu action fires, base.HandleInput is skipped for that call, so list
            // navigation and selection are not processed.
            if (InputManager.IsActionTriggered(InputManager.Action.MainMenu))
            {
                ScreenManager.AddScreen(new MainMenuScreen());                
                return;
            }

            base.HandleInput();

        }



        protected override void DrawEntry(LevelDescription entry, Vector2 position, bool isSelected)
        {
            if (entry == null)
            {
                throw new ArgumentNullException("entry");
            }

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            Vector2 rowPosition = position;
            Color fontColor = isSelected ? Fonts.HighlightColor : Fonts.DisplayColor;

            // Row text is drawn 12 pixels below the entry position.
            rowPosition.Y += 12;

            rowPosition.X += nameColumnInterval;
            spriteBatch.DrawString(Fonts.GearInfoFont, entry.SkillSet.Name, rowPosition, fontColor);

            rowPosition.X += powerColumnInterval;
            string statIncreases = entry.GetStatIncreases(3);
            spriteBatch.DrawString(Fonts.GearInfoFont, statIncreases, rowPosition, fontColor);

            rowPosition.X += skillColumnInterval;
            // Unlike the other columns, the skill name goes through Fonts.DrawString with
            // levelColumnInterval (160) as an extra argument.
            Fonts.DrawString(spriteBatch, Fonts.GearInfoFont, entry.NewSkill.Name, rowPosition, levelColumnInterval, fontColor);

            rowPosition.X += levelColumnInterval;
            // Displays the skill's level plus one; a NewSkill with Level 2 shows as 3.
            spriteBatch.DrawString(Fonts.GearInfoFont, (entry.NewSkill.Level + 1).ToString(), rowPosition, fontColor);

            if (isSelected)
            {
                // The select button label is set while the highlighted row is being drawn.
                selectButtonText = "Select";
            }
        }



        protected override void DrawColumnHeaders()
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            Vector2 position = listEntryStartPosition;

            position.X += nameColumnInterval;
            if (!string.IsNullOrEmpty(nameColumnText))
            {
                spriteBatch.DrawString(Fonts.CaptionFont,
                        nameColumnText,
                        position,
                        Fonts.CaptionColor);
            }

            position.X += powerColumnInterval;
            if (!string.IsNullOrEmpty(powerColumnText))
            {
                spriteBatch.DrawString(Fonts.CaptionFont,
                        powerColumnText,
                        position,
                        Fonts.CaptionColor);
            }

            position.X += skillColumnInterval;
            if (!string.IsNullOrEmpty(skillColumnText))
            {
                spriteBatch.DrawString(Fonts.CaptionFont,
                        skillColumnText,
                        position,
                        Fonts.CaptionColor);
            }

            // Unlike the other three headers, the level header is drawn without checking for an
            // empty string.
            position.X += levelColumnInterval;
            spriteBatch.DrawString(Fonts.CaptionFont,
                        levelColumnText,
                        position,
                        Fonts.CaptionColor);
        }

        protected override void DrawSelectedDescription(LevelDescription entry)
        {
            if (entry == null)
            {
                throw new ArgumentNullException("entry");
            }

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            string description = entry.NewSkill.Description;

            if (!string.IsNullOrEmpty(description))
            {
                // The description is wrapped by Fonts.BreakTextIntoLines with 92 and 3 and drawn
                // at the fixed position (50, 333).
                spriteBatch.DrawString(Fonts.DescriptionFont,
                        Fonts.BreakTextIntoLines(description,
                        92,
                        3),
                        spellDescriptionPosition,
                        Fonts.DescriptionColor);
            }
        }
    }
}
