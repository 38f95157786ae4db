using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A gear space for equipment, with the benefits and material its pieces can get.
    /// </summary>
    public class EquipmentSpace : GearSpace
    {
        /// <summary>
        /// Names of the benefits pieces can get.
        /// </summary>
        public List<string> BenefitNames { get; set; } = new List<string>();

        /// <summary>
        /// The draw weight of each benefit.
        /// </summary>
        public List<int> BenefitWeights { get; set; } = new List<int>();

        /// <summary>
        /// The loaded benefits; null until first needed.
        /// </summary>
        [ContentSerializerIgnore]
        public List<Benefit> Benefits { get; set; }

        /// <summary>
        /// Name of the material list that names the pieces.
        /// </summary>
        public string MaterialName { get; set; }
    }
}
