using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A piece of armor, worn in one slot.
    /// </summary>
    public class Armor : Equipment
    {
        /// <summary>
        /// The body part an armor piece is worn on.
        /// </summary>
        public enum ArmorSlot
        {
            Head,
            Body,
            Hands,
            Feet,
            Shield
        }

        /// <summary>
        /// The slot the armor is worn in.
        /// </summary>
        public ArmorSlot Slot { get; set; }
    }
}
