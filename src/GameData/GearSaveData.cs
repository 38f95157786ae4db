using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// The save-file record of one inventory entry (JSON, inside PartySaveData).
    /// </summary>
    public class GearSaveData
    {
        /// <summary>
        /// The save record of an inventory entry.
        /// </summary>
        public GearSaveData(ContentEntry<Gear> gearEntry)
        {
            throw new NotImplementedException("[data]");
        }
    }
}
