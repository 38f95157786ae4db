using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// An inn where the party rests for a charge per player.
    /// </summary>
    public class Inn
    {
        /// <summary>
        /// The gold charged for each player; set from the deepest level on each visit.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public int ChargePerPlayer { get; set; }

        /// <summary>
        /// A copy whose charge changes without touching this inn.
        /// </summary>
        public Inn Clone()
        {
            return (Inn)MemberwiseClone();
        }
    }
}
