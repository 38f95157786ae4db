/*
 * Shows a list of a combatant's skills in columns for name, level, cost and pin mark. The
 * constructor hides skills whose main active carries the "BaseSkill" tag. It also works out each
 * remaining skill's cost once: through the combat engine during combat, or through the party
 * calculator otherwise. Drawing reads those stored costs. Picking a usable skill raises
 * SpellSelected and closes the screen, or opens a player selection screen when nothing is
 * subscribed. The Y button toggles pins, up to five, and the button labels are refreshed while the
 * selected row is drawn.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using InfiniteCave.GameData;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace InfiniteCave
{
    class SkillScreen : ListScreen<Skill>
    {
        /// <summary>
        /// Offsets add up: each is added to X after the column before it. So the name starts 13
        /// from the row start, the level at 306, the cost at 426 and the pin mark at 546.
        /// </summary>
        const int nameColumnInterval = 13, levelColumnInterval = 293, costColumnInterval = 120, pinnedColumnInterval = 120;

        private readonly Vector2 spellDescriptionPosition = new Vector2(50, 333);
        private Combatant combatant;
        private ReadOnlyCollection<Skill> SkillList;
        /// <summary>
        /// Holds an entry for every listed skill. The entry is zero when the skill has no main
        /// active or its cost expression is empty.
        /// </summary>
        private Dictionary<Skill, int> CalculatedSkillCosts;
        public override ReadOnlyCollection<Skill> GetDataList()
        {
            return SkillList;
        }

        string nameColumnText = "Name", levelColumnText = "Level", energyCostColumnText = "EN", magicCostColumnText = "MP", pinnedColumnText = "Pin";

        public delegate void SpellSelectedHandler(Skill Skill);
        public event SpellSelectedHandler SpellSelected;

        public SkillScreen(Combatant combatant)
        {
            if (combatant == null) { throw new ArgumentNullException("fightingCharacter"); }
            this.combatant = combatant;
            List<Skill> updatedSkillList = new List<Skill>();
            this.CalculatedSkillCosts = new Dictionary<Skill, int>();
            foreach (Skill skill in this.combatant.Character.Skills)
            {
                // A MainActive of -1 means no main active, so the skill is kept. Short-circuiting
                // means GetMainActive is only called when one exists.
                if (skill.MainActive == -1 || !skill.GetMainActive().Tags.Contains("BaseSkill"))
                {
                    updatedSkillList.Add(skill);
                    int cost = 0;
                    if (skill.MainActive != -1 && !String.IsNullOrEmpty(skill.GetMainActive().Cost))
                    {
                        // During combat the cost comes from the combat engine for this combatant
                        // rather than from the party calculator.
                        if (CombatEngine.IsActive)
                        {
                            cost = CombatEngine.EvaluateCost(combatant, skill.GetMainActive());
                        }
                        else
                        {
                            // The party calculator evaluates against its current combatant, so it
                            // must be pointed at combatant first. It stays pointed at combatant afterwards.
                            Session.Party.partyCalculator.CurrentCombatant = combatant;
                            // The cast to int drops any fractional part of the evaluated cost.
                            cost = (int)InfiniteCave.GameData.Calculator.EvaluateExpression(skill.GetMainActive().Cost, Session.Party.partyCalculator);
                        }
                    }
                    // Dictionary.Add throws if the same skill appears twice in the character's
                    // skill list.
                    this.CalculatedSkillCosts.Add(skill, cost);
                }
            }
            this.SkillList = updatedSkillList.AsReadOnly();
            this.titleText = "Skill Book";
            this.selectButtonText = "Cast";
            this.backButtonText = "Back";
            this.xButtonText = string.Empty;
            this.yButtonText = string.Empty;
            this.leftTriggerText = string.Empty;
            this.rightTriggerText = string.Empty;
            this.selectOnActionTriggered = true;
        }

        #region Button Processing

        /// <summary>
        /// Sets the Y button's label and enabled state from the entry's pin state. The five-pin cap
        /// matches the one in ButtonYPressed. An entry with no main active gets an empty label, so
        /// it offers nothing to pin.
        /// </summary>
        private void UpdatePinButtonText(Skill entry)
        {
            if (entry.MainActive != -1)
            {
                if ((this.combatant.Character as Player).PinnedSkills.Contains(entry.Name))
                {
                    this.yButtonText = "Unpin";
                    this.yButtonEnabled = true;
                }
                else
                {
                    if ((this.combatant.Character as Player).PinnedSkills.Count < 5)
                    {
                        this.yButtonText = "Pin";
                        this.yButtonEnabled = true;
                    }
                    else
                    {
                        this.yButtonText = "Max pins";
                        this.yButtonEnabled = false;
                    }
                }
            }
            else
            {
                this.yButtonText = "";
            }
        }

        /// <summary>
        /// Does nothing for null or unusable entries, so greyed-out rows cannot be activated.
        /// </summary>
        protected override void SelectTriggered(Skill entry)
        {
            if (entry == null) { return; }
            if (!CanSelectEntry(entry)) { return; }
            if (SpellSelected != null)
            {
                SpellSelected(entry);
                // The screen closes only after the subscriber has handled the chosen skill.
                this.ExitScreen();
            }
            else
            {
                // With no subscriber, a target still has to be chosen, so the skill and caster are
                // handed to a selection screen.
                this.ScreenManager.AddScreen(new PlayerSelectionScreen(entry, this.combatant));
            }
        }

        private bool CanSelectEntry(Skill entry)
        {
            if (entry == null) { return false; }
            return Session.Party.IsSkillUsable(combatant, entry);
        }

        /// <summary>
        /// Toggles the entry's name in the player's pinned list, so pins match by name. At five
        /// pins, adding does nothing. UpdateListBoxes then redraws the rows so the pin column shows
        /// the change.
        /// </summary>
        protected override void ButtonYPressed(Skill entry)
        {
            List<string> pinnedSkills = (combatant.Character as Player).PinnedSkills;
            if (pinnedSkills.Contains(entry.Name))
            {
                pinnedSkills.Remove(entry.Name);
            }
            else
            {
                if (pinnedSkills.Count < 5)
                {
                    pinnedSkills.Add(entry.Name);
                }
            }
            UpdateListBoxes();
        }

        #endregion

        #region Drawing

        protected override void DrawEntry(Skill entry, Vector2 position, bool isSelected)
        {
            if (entry == null) { throw new ArgumentNullException("entry"); }

            var sb = this.ScreenManager.SpriteBatch;

            Vector2 textPosition = position;
            bool canSelectThis = CanSelectEntry(entry);
            // Unusable skills always use the restriction color, even when selected. Only usable
            // ones switch to the highlight color.
            Color textColor = canSelectThis ? (isSelected ? Fonts.HighlightColor : Fonts.DisplayColor) : Fonts.RestrictionColor;

            // Entry text sits 12 below the row position. Column headers get no such offset.
            textPosition.Y += 12;
            textPosition.X += SkillScreen.nameColumnInterval;
            sb.DrawString(Fonts.GearInfoFont, entry.Name, textPosition, textColor);

            textPosition.X += SkillScreen.levelColumnInterval;
            // Skills with no Basis show "-". Otherwise the level is shown starting from one, so a
            // Level of 0 displays as "1".
            if (entry.Basis == null) { sb.DrawString(Fonts.GearInfoFont, "-", textPosition, textColor); }
            else { sb.DrawString(Fonts.GearInfoFont, (entry.Level + 1).ToString(), textPosition, textColor); }

            textPosition.X += SkillScreen.costColumnInterval;
            // A zero cost leaves the cost cell blank instead of printing "0".
            if (entry.MainActive != -1 && this.CalculatedSkillCosts[entry] != 0)
            {
                sb.DrawString(Fonts.GearInfoFont, this.CalculatedSkillCosts[entry].ToString(), textPosition, textColor);
            }

            textPosition.X += SkillScreen.pinnedColumnInterval;
            if (entry.MainActive != -1 && (combatant.Character as Player).PinnedSkills.Contains(entry.Name)) { sb.DrawString(Fonts.GearInfoFont, "x", textPosition, textColor); }

            // The selected row sets the select label: "Cast" for magic users, "Execute" otherwise,
            // empty when the skill can't be used. It also sets the pin label, so both labels
            // follow the cursor.
            if (isSelected)
            {
                selectButtonText = canSelectThis ? (combatant.Character.CharacterClass.MagicUser ? "Cast" : "Execute") : string.Empty;
                this.UpdatePinButtonText(entry);
            }
        }

        protected override void DrawSelectedDescription(Skill entry)
        {
            if (entry == null) { throw new ArgumentNullException("entry"); }
            var sb = this.ScreenManager.SpriteBatch;

            sb.DrawString(Fonts.DescriptionFont, Fonts.BreakTextIntoLines(entry.Description, 92, 3), spellDescriptionPosition, Fonts.DescriptionColor);
        }

        /// <summary>
        /// Headers use the same running offsets from listEntryStartPosition, so they line up with
        /// the entry columns.
        /// </summary>
        protected override void DrawColumnHeaders()
        {
            var sb = this.ScreenManager.SpriteBatch;

            Vector2 textPosition = listEntryStartPosition;
            textPosition.X += SkillScreen.nameColumnInterval;
            if (!string.IsNullOrEmpty(nameColumnText)) { sb.DrawString(Fonts.CaptionFont, nameColumnText, textPosition, Fonts.CaptionColor); }
            textPosition.X += SkillScreen.levelColumnInterval;
            if (!string.IsNullOrEmpty(levelColumnText)) { sb.DrawString(Fonts.CaptionFont, levelColumnText, textPosition, Fonts.CaptionColor); }
            textPosition.X += SkillScreen.costColumnInterval;
            // The cost header reads "MP" for magic users and "EN" otherwise. The empty check looks
            // only at the magic label.
            if (!string.IsNullOrEmpty(magicCostColumnText)) { sb.DrawString(Fonts.CaptionFont, combatant.Character.CharacterClass.MagicUser ? magicCostColumnText : energyCostColumnText, textPosition, Fonts.CaptionColor); }
            textPosition.X += SkillScreen.pinnedColumnInterval;
            if (!string.IsNullOrEmpty(pinnedColumnText)) { sb.DrawString(Fonts.CaptionFont, pinnedColumnText, textPosition, Fonts.CaptionColor); }
        }

        #endregion
    }
}
