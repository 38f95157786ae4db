using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// TODO
    /// </summary>
    class InventoryScreen : ListScreen<ContentEntry<Gear>>
    {
        public override System.Collections.ObjectModel.ReadOnlyCollection<ContentEntry<Gear>> GetDataList()
        {
            throw new NotImplementedException("[party]");
        }

        protected override void DrawEntry(ContentEntry<Gear> entry, Vector2 position, bool isSelected)
        {
            throw new NotImplementedException("[party]");
        }

        protected override void DrawSelectedDescription(ContentEntry<Gear> entry)
        {
            throw new NotImplementedException("[party]");
        }

        protected override void DrawColumnHeaders()
        {
            throw new NotImplementedException("[party]");
        }
    }
}
