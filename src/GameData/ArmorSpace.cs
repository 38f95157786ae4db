using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A gear space for armor worn in one slot.
    /// </summary>
    public class ArmorSpace : EquipmentSpace
    {
        /// <summary>
        /// The slot the armor is worn in.
        /// </summary>
        public Armor.ArmorSlot ArmorSlot { get; set; }
    }
}
