using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A list of materials that name equipment by level (iron, steel, ...).
    /// </summary>
    public class Material
    {
        /// <summary>
        /// The materials.
        /// </summary>
        public List<BaseMaterial> BaseMaterials { get; set; } = new List<BaseMaterial>();

        /// <summary>
        /// How many materials there are.
        /// </summary>
        [ContentSerializerIgnore]
        public int Count
        {
            get { return BaseMaterials.Count; }
        }

        /// <summary>
        /// The material at an index.
        /// </summary>
        public BaseMaterial this[int index]
        {
            get { return BaseMaterials[index]; }
        }
    }
}
