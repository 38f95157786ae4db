using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A treasure chest: its gold, its gear (generated from its seed and levels) and its texture.
    /// </summary>
    public class Chest
    {
        /// <summary>
        /// The name of the chest.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The gold in the chest.
        /// </summary>
        public int Gold { get; set; }

        /// <summary>
        /// Asset name of the chest texture.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string TextureName { get; set; }

        private Texture2D texture;

        /// <summary>
        /// The texture drawn on the map.
        /// </summary>
        [ContentSerializerIgnore]
        public Texture2D Texture
        {
            get { return LazyContent.Load(ref texture, TextureName); }
            set { texture = value; }
        }

        /// <summary>
        /// The seed the contents are generated from.
        /// </summary>
        public int Seed { get; set; }

        /// <summary>
        /// The lowest level of generated gear.
        /// </summary>
        public int MinLevel { get; set; }

        /// <summary>
        /// The highest level of generated gear.
        /// </summary>
        public int MaxLevel { get; set; }

        /// <summary>
        /// Whether the contents have been generated.
        /// </summary>
        [ContentSerializerIgnore]
        public bool Generated { get; set; }

        /// <summary>
        /// The gear left in the chest; null until the chest is generated.
        /// </summary>
        [ContentSerializerIgnore]
        public List<ContentEntry<Gear>> Entries { get; set; }

        /// <summary>
        /// The gear the chest was generated with; null until the chest is generated.
        /// </summary>
        [ContentSerializerIgnore]
        public List<ContentEntry<Gear>> OriginalEntries { get; set; }

        /// <summary>
        /// A copy whose gold and entries change without touching this chest.
        /// </summary>
        public Chest Clone()
        {
            Chest copy = (Chest)MemberwiseClone();
            copy.Entries = Entries == null ? null : Entries.Select(entry => entry.Clone()).ToList();
            copy.OriginalEntries = OriginalEntries == null ? null : OriginalEntries.Select(entry => entry.Clone()).ToList();
            return copy;
        }
    }
}
