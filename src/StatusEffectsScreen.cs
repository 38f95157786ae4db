/*
 * Lists the battle effects that target the given player and have a battle description, in three
 * columns: effect name, source name and duration. GetDataList builds this filtered list once from
 * CombatEngine.StatCalculator.AllSkillEffects and caches it in _currentEffects. Later calls return
 * that same list until the field is set back to null. DrawColumnHeaders and DrawEntry advance the
 * x position by the same column offsets, so the captions line up with the row text.
 * DrawSelectedDescription shows the chosen effect's battle description.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace InfiniteCave
{
    class StatusEffectsScreen : ListScreen<BattleEffect>
    {
        InfiniteCave.GameData.Player player;

        /// <summary>
        /// Offsets add up from left to right: name at 0, source at 250 and duration at 450. The
        /// source and duration offsets also serve as the width argument for the text of the column
        /// before them.
        /// </summary>
        const int nameColumnInterval = 0;
        const int sourceColumnInterval = 250;
        const int durationColumnInterval = 200;

        #region Captionss

        protected string nameColumnText = "Name";
        protected string sourceColumnText = "Source";
        protected string durationColumnText = "Duration";

        #endregion

        /// <summary>
        /// Cache for GetDataList; while it is null, the next call rebuilds the list from the
        /// current skill effects.
        /// </summary>
        public ReadOnlyCollection<BattleEffect> _currentEffects = null;

        public StatusEffectsScreen(InfiniteCave.GameData.Player player)
        {
            backButtonText = "Back";
            drawGold = false;

            this.titleText = "Status Effects";

            this.player = player;
        }

        public override ReadOnlyCollection<BattleEffect> GetDataList()
        {
            if (_currentEffects != null)
            {
                return _currentEffects;
            }
            else
            {
                var effects = new List<BattleEffect>();
                foreach (BattleEffect effect in CombatEngine.StatCalculator.AllSkillEffects)
                {
                    // MainTarget is checked for null first so that effects with no main target are
                    // skipped instead of dereferenced.
                    if (effect.MainTarget != null && effect.MainTarget.Character == player && effect.BaseEffect.HasBattleDescription)
                    {
                        effects.Add(effect);
                    }
                }

                _currentEffects = effects.AsReadOnly();

                return _currentEffects;
            }
        }

        protected override void DrawEntry(BattleEffect entry, Vector2 position, bool isSelected)
        {
            if (entry == null)
                throw new ArgumentNullException("entry");

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Vector2 pos = position;
            Color color = (isSelected) ? Fonts.HighlightColor : Fonts.DisplayColor;

            // Row text sits 12 units below the entry position, whereas the column headers use the
            // start position unchanged.
            pos.Y += 12;

            pos.X += nameColumnInterval;

            Fonts.DrawString(spriteBatch, Fonts.GearInfoFont, entry.BaseEffect.Name, pos, sourceColumnInterval, color);
            pos.X += sourceColumnInterval;

            // Effects with no source show "-" in the source column.
            string source = (entry.Source != null) ? entry.Source.Name : "-";
            Fonts.DrawString(spriteBatch, Fonts.GearInfoFont, source, pos, durationColumnInterval, color);
            pos.X += durationColumnInterval;

            // A duration of -1 shows "-". Other values show at most two decimals, so 3.456 becomes
            // "3.46" and 2 becomes "2".
            spriteBatch.DrawString(Fonts.GearInfoFont, (entry.Duration == -1) ? "-" : string.Format("{0:0.##}", entry.Duration), pos, color);
        }

        /// <summary>
        /// Draws a description of the currently selected entry.
        /// </summary>
        protected override void DrawSelectedDescription(BattleEffect entry)
        {
            if (entry == null)
                throw new ArgumentNullException("entry");

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            string battleDesc = entry.GetBattleDescription();
            // If the description is null or empty, nothing is drawn in the description area.
            if (!string.IsNullOrEmpty(battleDesc))
            {
                spriteBatch.DrawString(Fonts.DescriptionFont, Fonts.BreakTextIntoLines(battleDesc, 80, 3), descriptionTextPosition, Fonts.DescriptionColor);
            }
        }

        /// <summary>
        /// Draw the captions for the columns.
        /// </summary>
        protected override void DrawColumnHeaders()
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Vector2 position = listEntryStartPosition;
            position.X += nameColumnInterval;

            if (!string.IsNullOrEmpty(nameColumnText))
                spriteBatch.DrawString(Fonts.CaptionFont, nameColumnText, position, Fonts.CaptionColor);

            position.X += sourceColumnInterval;

            if (!string.IsNullOrEmpty(sourceColumnText))
                spriteBatch.DrawString(Fonts.CaptionFont, sourceColumnText, position, Fonts.CaptionColor);

            position.X += durationColumnInterval;

            if (!string.IsNullOrEmpty(durationColumnText))
                spriteBatch.DrawString(Fonts.CaptionFont, durationColumnText, position, Fonts.CaptionColor);
        }
    }
}
