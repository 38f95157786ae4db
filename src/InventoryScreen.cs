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
    /// List of the party's inventory: items (potions) or equipment.
    /// </summary>
    class InventoryScreen : ListScreen<ContentEntry<Gear>>
    {
        #region Fields

        /// <summary>
        /// True to list items, false to list equipment.
        /// </summary>
        private bool isItems;

        /// <summary>
        /// Entries listed but not selectable.
        /// </summary>
        protected List<ContentEntry<Gear>> disabledEntries = new List<ContentEntry<Gear>>();

        #endregion

        #region Events

        /// <summary>
        /// Handler for a chosen piece of gear.
        /// </summary>
        public delegate void GearSelectedHandler(Gear gear);

        /// <summary>
        /// Raised when a piece of gear is chosen (in combat: the item to use).
        /// </summary>
        public event GearSelectedHandler GearSelected;

        #endregion

        #region Initialization

        /// <summary>
        /// Creates the screen listing items (true) or equipment (false).
        /// </summary>
        public InventoryScreen(bool isItems)
        {
            this.isItems = isItems;
            titleText = isItems ? "Potions" : "Equipment";
            backButtonText = "Back";
            selectButtonText = string.Empty;
            xButtonText = string.Empty;
            yButtonText = string.Empty;
            leftTriggerText = string.Empty;
            rightTriggerText = string.Empty;
            selectOnActionTriggered = CombatEngine.IsActive;
        }

        #endregion

        #region Layout

        /// <summary>
        /// Column offsets from the row start: icon, name, level and count.
        /// </summary>
        private const int nameColumnInterval = 50;
        private const int levelColumnInterval = 370;
        private const int countColumnInterval = 110;

        private const string nameColumnText = "Name";
        private const string levelColumnText = "Level";
        private const string countColumnText = "Count";

        #endregion

        #region ListScreen Overrides

        /// <summary>
        /// The inventory entries of the chosen kind.
        /// </summary>
        public override ReadOnlyCollection<ContentEntry<Gear>> GetDataList()
        {
            List<ContentEntry<Gear>> entries = new List<ContentEntry<Gear>>();
            foreach (ContentEntry<Gear> entry in Session.Party.Inventory)
            {
                if ((entry.Content is Item) == isItems)
                {
                    entries.Add(entry);
                }
            }
            return entries.AsReadOnly();
        }

        /// <summary>
        /// In combat, hands the chosen item to the GearSelected subscriber and closes the screen.
        /// </summary>
        protected override void SelectTriggered(ContentEntry<Gear> entry)
        {
            if (!CombatEngine.IsActive)
            {
                // outside combat an item is used on a member chosen on PlayerSelectionScreen
                if (IsUsableOutsideCombat(entry))
                {
                    ScreenManager.AddScreen(new PlayerSelectionScreen((Item)entry.Content));
                }
                return;
            }
            if (!IsUsableInCombat(entry))
            {
                return;
            }
            if (GearSelected != null)
            {
                GearSelected(entry.Content);
            }
            ExitScreen();
        }

        /// <summary>
        /// Draws one inventory row and sets the button labels for the selected one.
        /// </summary>
        protected override void DrawEntry(ContentEntry<Gear> entry, Vector2 position, bool isSelected)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            bool enabled = !disabledEntries.Contains(entry) && (!CombatEngine.IsActive || IsUsableInCombat(entry));
            Color textColor = enabled ? (isSelected ? Fonts.HighlightColor : Fonts.DisplayColor) : Fonts.RestrictionColor;

            if (entry.Content.IconTexture != null)
            {
                spriteBatch.Draw(entry.Content.IconTexture, position + iconOffset, Color.White);
            }

            // Column offsets add up: name at +50, level at +420, count at +530.
            Vector2 textPosition = position + new Vector2(nameColumnInterval, 12);
            Fonts.DrawString(spriteBatch, Fonts.GearInfoFont, entry.Content.Name, textPosition, levelColumnInterval - 10, textColor);
            textPosition.X += levelColumnInterval;
            spriteBatch.DrawString(Fonts.GearInfoFont, entry.Content.MinimumCharacterLevel.ToString(), textPosition, textColor);
            textPosition.X += countColumnInterval;
            spriteBatch.DrawString(Fonts.GearInfoFont, entry.Count.ToString(), textPosition, textColor);

            // In combat an item the current player can use is chosen with "Use".
            if (isSelected && CombatEngine.IsActive)
            {
                selectButtonText = enabled ? "Use" : string.Empty;
            }
            // Outside combat: "Use" for an item usable there, "Drop" for droppable gear (the
            // plain inventory only; EquipmentSwapScreen sets its own labels).
            else if (isSelected && GetType() == typeof(InventoryScreen))
            {
                selectButtonText = IsUsableOutsideCombat(entry) ? "Use" : string.Empty;
                xButtonText = entry.Content.IsDroppable ? "Drop" : string.Empty;
            }
        }

        /// <summary>
        /// Draws the description of the selected gear.
        /// </summary>
        protected override void DrawSelectedDescription(ContentEntry<Gear> entry)
        {
            if (string.IsNullOrEmpty(entry.Content.Description))
            {
                return;
            }
            ScreenManager.SpriteBatch.DrawString(Fonts.DescriptionFont, Fonts.BreakTextIntoLines(entry.Content.Description, 92, 3),
                descriptionTextPosition, Fonts.DescriptionColor);
        }

        /// <summary>
        /// Draws the inventory column headers.
        /// </summary>
        protected override void DrawColumnHeaders()
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Vector2 position = listEntryStartPosition + new Vector2(nameColumnInterval, 0);
            spriteBatch.DrawString(Fonts.CaptionFont, nameColumnText, position, Fonts.CaptionColor);
            position.X += levelColumnInterval;
            spriteBatch.DrawString(Fonts.CaptionFont, levelColumnText, position, Fonts.CaptionColor);
            position.X += countColumnInterval;
            spriteBatch.DrawString(Fonts.CaptionFont, countColumnText, position, Fonts.CaptionColor);
        }

        #endregion

        #region Outside Combat

        /// <summary>
        /// Outside combat, drops one of the selected gear when it may be dropped.
        /// </summary>
        protected override void ButtonXPressed(ContentEntry<Gear> entry)
        {
            if (CombatEngine.IsActive || GetType() != typeof(InventoryScreen) || !entry.Content.IsDroppable)
            {
                return;
            }
            Session.Party.RemoveFromInventory(entry.Content, 1);
        }

        /// <summary>
        /// Whether the entry is an item whose skill may be used outside combat.
        /// </summary>
        private bool IsUsableOutsideCombat(ContentEntry<Gear> entry)
        {
            Item item = entry.Content as Item;
            return item != null && item.ItemSkill != null && item.ItemSkill.UsableOutsideCombat && item.ItemSkill.MainActive != -1;
        }

        #endregion

        #region Combat

        /// <summary>
        /// Whether the entry is an item whose skill the player whose turn it is can use now.
        /// </summary>
        private bool IsUsableInCombat(ContentEntry<Gear> entry)
        {
            Item item = entry.Content as Item;
            return item != null && item.ItemSkill != null &&
                CombatEngine.IsSkillUsable(CombatEngine.HighlightedCombatant, item.ItemSkill);
        }

        #endregion
    }
}
