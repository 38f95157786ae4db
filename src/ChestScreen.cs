using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Shows a chest's gold and gear and lets the party take them. The gold is the first row
    /// (an entry without content), the gear stacks follow. On leaving, an emptied chest is
    /// removed from the map and a partly taken one is recorded with what is left.
    /// </summary>
    class ChestScreen : ListScreen<ContentEntry<Gear>>
    {
        #region Fields

        private MapEntry<Chest> chestEntry;

        /// <summary>
        /// The row standing for the chest's gold; its Count is the gold left.
        /// </summary>
        private ContentEntry<Gear> goldEntry = new ContentEntry<Gear>();

        /// <summary>
        /// The rows shown: the gold row while there is gold, then the chest's entries.
        /// </summary>
        private List<ContentEntry<Gear>> rows = new List<ContentEntry<Gear>>();

        /// <summary>
        /// Whether anything has been taken, and whether the chest has been closed.
        /// </summary>
        private bool taken;
        private bool closed;

        private Texture2D goldIconTexture;

        /// <summary>
        /// Column offsets from the row's left edge.
        /// </summary>
        private const int iconColumnInterval = 0;
        private const int nameColumnInterval = 50;
        private const int countColumnInterval = 330;
        private const int levelColumnInterval = 430;

        #endregion

        #region Initialization

        /// <summary>
        /// Creates the screen for a chest on the map.
        /// </summary>
        public ChestScreen(MapEntry<Chest> chestEntry)
        {
            if (chestEntry == null || chestEntry.Content == null)
            {
                throw new ArgumentNullException("chestEntry");
            }

            this.chestEntry = chestEntry;
            IsPopup = true;

            // A chest is filled from its seed the first time it is opened.
            Chest chest = chestEntry.Content;
            if (!chest.Generated)
            {
                ChestGenerator.GenerateChest(chest);
            }

            titleText = string.IsNullOrEmpty(chest.Name) ? "Chest" : chest.Name;
            backButtonText = "Close";
            selectButtonText = "Take";
            xButtonText = "Take All";
            RefreshRows();
        }

        #endregion

        #region Taking

        /// <summary>
        /// Rebuilds the rows from the chest's gold and entries.
        /// </summary>
        private void RefreshRows()
        {
            Chest chest = chestEntry.Content;
            rows.Clear();
            if (chest.Gold > 0)
            {
                goldEntry.Count = chest.Gold;
                rows.Add(goldEntry);
            }
            rows.AddRange(chest.Entries);
        }

        /// <summary>
        /// Takes the chest's gold, or one piece of the entry's gear, into the party.
        /// </summary>
        private void Take(ContentEntry<Gear> entry)
        {
            Chest chest = chestEntry.Content;
            if (entry == goldEntry)
            {
                Session.Party.PartyGold += chest.Gold;
                chest.Gold = 0;
            }
            else
            {
                Session.Party.AddToInventory(entry.Content, 1);
                entry.Count--;

                // A stack that runs out leaves the chest.
                if (entry.Count <= 0)
                {
                    chest.Entries.Remove(entry);
                }
            }
            taken = true;
            AudioManager.PlayCue("Money");
            RefreshRows();
        }

        /// <summary>
        /// Takes the gold and every piece of gear into the party.
        /// </summary>
        private void TakeAll()
        {
            Chest chest = chestEntry.Content;
            Session.Party.PartyGold += chest.Gold;
            chest.Gold = 0;
            foreach (ContentEntry<Gear> entry in chest.Entries)
            {
                Session.Party.AddToInventory(entry.Content, entry.Count);
            }
            chest.Entries.Clear();
            taken = true;
            AudioManager.PlayCue("Money");
            RefreshRows();
        }

        /// <summary>
        /// Closes the chest: an emptied chest leaves the map, a partly taken one is recorded so
        /// that it keeps only what is left.
        /// </summary>
        private void CloseChest()
        {
            if (closed)
            {
                return;
            }
            closed = true;

            Chest chest = chestEntry.Content;
            if (chest.Gold <= 0 && chest.Entries.Count == 0)
            {
                Session.RemoveChest(chestEntry);
            }
            else if (taken)
            {
                Session.StoreModifiedChest(chestEntry);
            }
            ExitScreen();
        }

        #endregion

        #region ListScreen Overrides

        /// <summary>
        /// The gold row and the gear stacks left in the chest.
        /// </summary>
        public override ReadOnlyCollection<ContentEntry<Gear>> GetDataList()
        {
            return rows.AsReadOnly();
        }

        /// <summary>
        /// Takes the selected gold or one piece of the selected gear; the chest closes once empty.
        /// </summary>
        protected override void SelectTriggered(ContentEntry<Gear> entry)
        {
            Take(entry);
            UpdateListBoxes();
            if (rows.Count == 0)
            {
                CloseChest();
            }
        }

        /// <summary>
        /// Takes everything and closes the chest.
        /// </summary>
        protected override void ButtonXPressed(ContentEntry<Gear> entry)
        {
            TakeAll();
            CloseChest();
        }

        /// <summary>
        /// Closes the chest, recording what was taken.
        /// </summary>
        protected override void BackTriggered()
        {
            CloseChest();
        }

        #endregion

        #region GameScreen Overrides

        /// <summary>
        /// Loads the list textures and the gold icon.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();
            goldIconTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures\\GameScreens\\GoldIcon");
            if (rows.Count == 0)
            {
                errorString = "The chest is empty.";
            }
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Draws one row: the gold with its icon, or a gear stack with its icon, name, count and level.
        /// </summary>
        protected override void DrawEntry(ContentEntry<Gear> entry, Vector2 position, bool isSelected)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Color color = isSelected ? Fonts.HighlightColor : Fonts.DisplayColor;
            Vector2 textPosition = position + new Vector2(0, 10);

            if (entry == goldEntry)
            {
                spriteBatch.Draw(goldIconTexture, position + new Vector2(iconColumnInterval, 2), Color.White);
                spriteBatch.DrawString(Fonts.GearInfoFont, "Gold", textPosition + new Vector2(nameColumnInterval, 0), color);
                spriteBatch.DrawString(Fonts.GearInfoFont, Fonts.GetGoldString(entry.Count), textPosition + new Vector2(countColumnInterval, 0), color);
                return;
            }

            Gear gear = entry.Content;
            if (gear.IconTexture != null)
            {
                spriteBatch.Draw(gear.IconTexture, position + new Vector2(iconColumnInterval, 4), Color.White);
            }
            Fonts.DrawString(spriteBatch, Fonts.GearInfoFont, gear.Name, textPosition + new Vector2(nameColumnInterval, 0), countColumnInterval - nameColumnInterval - 10, color);
            spriteBatch.DrawString(Fonts.GearInfoFont, entry.Count.ToString(), textPosition + new Vector2(countColumnInterval, 0), color);
            spriteBatch.DrawString(Fonts.GearInfoFont, gear.MinimumCharacterLevel.ToString(), textPosition + new Vector2(levelColumnInterval, 0), color);
        }

        /// <summary>
        /// Draws the selected gear's description, or the gold's.
        /// </summary>
        protected override void DrawSelectedDescription(ContentEntry<Gear> entry)
        {
            string description = entry == goldEntry ?
                "Gold coins." :
                entry.Content.Description;
            DrawDescription(description);
        }

        /// <summary>
        /// Draws the column headers and the chest's minimum level.
        /// </summary>
        protected override void DrawColumnHeaders()
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Vector2 position = listEntryStartPosition;
            spriteBatch.DrawString(Fonts.CaptionFont, "Contents", position + new Vector2(nameColumnInterval, 0), Fonts.CaptionColor);
            spriteBatch.DrawString(Fonts.CaptionFont, "Qty", position + new Vector2(countColumnInterval, 0), Fonts.CaptionColor);
            spriteBatch.DrawString(Fonts.CaptionFont, "Lvl", position + new Vector2(levelColumnInterval, 0), Fonts.CaptionColor);

            // The chest tells the floor's minimum level (see the help text).
            spriteBatch.DrawString(Fonts.CaptionFont, "Min Level " + chestEntry.Content.MinLevel, position + new Vector2(levelColumnInterval + 70, 0), Fonts.CaptionColor);
        }

        #endregion
    }
}
