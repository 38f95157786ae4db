/*
 * Lists the party's inventory gear that the player can put into one armor slot, or weapons when no
 * slot is given, and equips the chosen item. GetDataList builds the list once, keeping only items
 * that pass the class check; under-level items are either dropped or kept and added to
 * disabledEntries, depending on FilterByLevelRestriction. Choosing an enabled entry swaps it with
 * the worn piece through the party inventory, recalculates stats and closes the screen.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using InfiniteCave.GameData;
using Microsoft.Xna.Framework;

namespace InfiniteCave
{
    internal class EquipmentSwapScreen : InventoryScreen
    {
        private InfiniteCave.GameData.Player player;
        private ReadOnlyCollection<ContentEntry<InfiniteCave.GameData.Gear>> _equipmentList;
        
        /// <summary>
        /// A null slot makes the screen list weapons instead of armor.
        /// </summary>
        private Armor.ArmorSlot? slot;
        
        public EquipmentSwapScreen(InfiniteCave.GameData.Player player, Armor.ArmorSlot? slot) : base(false)
        {
            this.player = player;
            this.slot = slot;
        }
        
        public override ReadOnlyCollection<ContentEntry<Gear>> GetDataList()
        {
            // The list is built on the first call and reused, so inventory changes made after that
            // call do not appear on this screen.
            if (_equipmentList != null)
            {
                return _equipmentList;
            }
            
            List<ContentEntry<Gear>> entries = new List<ContentEntry<Gear>>();
            foreach (ContentEntry<Gear> gearEntry in Session.Party.Inventory)
            {
                // An entry is skipped unless either a slot is set and it is armor for that slot,
                // or no slot is set and it is a weapon. For example, with no slot, armor entries
                // are skipped and weapon entries continue.
                if ((!slot.HasValue || !(gearEntry.Content is Armor) || ((gearEntry.Content as Armor).Slot != slot.Value)) && (slot.HasValue || !(gearEntry.Content is Weapon)))
                {
                    continue;
                }
                if ((gearEntry.Content as Equipment).CheckClassRestrictions(player))
                {
                    if (InfiniteCaveGame.FilterByLevelRestriction)
                    {
                        if ((gearEntry.Content as Equipment).CheckLevelRestrictions(player))
                        {
                            entries.Add(gearEntry);
                        }
                    }
                    else
                    {
                        // Under-level items stay visible but are recorded as disabled, so
                        // selecting them and opening their stats do nothing.
                        entries.Add(gearEntry);
                        if (!(gearEntry.Content as Equipment).CheckLevelRestrictions(player))
                        {
                            disabledEntries.Add(gearEntry);
                        }
                    }
                }
            }
            // Entries are ordered by gold value from highest to lowest, ties by name, and entries
            // with null content go last. For example, values 50 and 30 give 30 - 50 = -20, so the
            // 50-gold item comes first.
            entries.Sort((gearEntry1, gearEntry2) =>
                {
                    if (gearEntry1 != null && gearEntry1.Content != null)
                    {
                        if (gearEntry2 != null && gearEntry2.Content != null)
                        {
                            if (gearEntry1.Content.GoldValue == gearEntry2.Content.GoldValue)
                            {
                                return gearEntry1.Content.Name.CompareTo(gearEntry2.Content.Name);
                            }
                            
                            return gearEntry2.Content.GoldValue - gearEntry1.Content.GoldValue;
                        }
                        
                        return -1;
                    }
                    
                    return ((gearEntry2 == null) || (gearEntry2.Content == null)) ? 0 : 1;
                });
            _equipmentList = entries.AsReadOnly();

            return _equipmentList;
        }
        
        protected override void ButtonYPressed(ContentEntry<Gear> entry)
        {
            if (!disabledEntries.Contains(entry))
            {
                Session.ScreenManager.AddScreen(new StatisticsScreen(player, entry.Content as Equipment));
            }
        }
        
        protected override void SelectTriggered(ContentEntry<Gear> entry)
        {
            if (disabledEntries.Contains(entry))
            {
                return;
            }
            
            // The swapped-out piece is put back into the inventory, and one copy of the chosen
            // item is removed from it.
            player.Equip(entry.Content as Equipment, out var unequippedEquipment);
            Session.Party.RemoveFromInventory(entry.Content, 1);
            Session.Party.AddToInventory(unequippedEquipment, 1);
            Session.RecalculateStats();
            IsExiting = true;
            this.ScreenManager.RemoveScreen(this);
        }
        
        public override void Draw(GameTime gameTime)
        {
            // The labels are cleared on every draw, and DrawEntry sets them again for the selected
            // entry. xButtonText is never set here, so it stays empty.
            selectButtonText = string.Empty;
            yButtonText = string.Empty;
            xButtonText = string.Empty;

            base.Draw(gameTime);
        }
        
        protected override void DrawEntry(ContentEntry<Gear> entry, Vector2 position, bool isSelected)
        {
            base.DrawEntry(entry, position, isSelected);
            if (isSelected)
            {
                if (disabledEntries.Contains(entry))
                {
                    yButtonText = string.Empty;
                    // A disabled entry shows a gray, smaller label and no Stats prompt.
                    selectButtonText = "Level too low";
                    selectButtonColor = Color.Gray;
                    selectButtonScalar = 0.8f;
                }
                else
                {
                    yButtonText = "Stats";
                    selectButtonText = "Equip";
                    selectButtonColor = Color.White;
                    selectButtonScalar = 1.0f;
                }
            }
        }
    }
}
