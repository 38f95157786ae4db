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
        /// The gear's asset name, which GearGenerator.GenerateGear rebuilds it from.
        /// </summary>
        public string AssetName { get; set; }

        /// <summary>
        /// How many copies the entry holds.
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// An empty record, for the JSON reader.
        /// </summary>
        public GearSaveData()
        {
        }

        /// <summary>
        /// The save record of an inventory entry.
        /// </summary>
        public GearSaveData(ContentEntry<Gear> gearEntry)
        {
            AssetName = gearEntry.Content != null ? gearEntry.Content.AssetName : gearEntry.ContentName;
            Count = gearEntry.Count;
        }
    }
}
