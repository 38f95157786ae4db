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
        }

        #endregion

        #region ListScreen Overrides

        /// <summary>
        /// The inventory entries of the chosen kind.
        /// </summary>
        public override ReadOnlyCollection<ContentEntry<Gear>> GetDataList()
        {
            throw new NotImplementedException("[party]");
        }

        /// <summary>
        /// Draws one inventory row and sets the button labels for the selected one.
        /// </summary>
        protected override void DrawEntry(ContentEntry<Gear> entry, Vector2 position, bool isSelected)
        {
            throw new NotImplementedException("[party]");
        }

        /// <summary>
        /// Draws the description of the selected gear.
        /// </summary>
        protected override void DrawSelectedDescription(ContentEntry<Gear> entry)
        {
            throw new NotImplementedException("[party]");
        }

        /// <summary>
        /// Draws the inventory column headers.
        /// </summary>
        protected override void DrawColumnHeaders()
        {
            throw new NotImplementedException("[party]");
        }

        #endregion
    }
}
