using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// One material: its name, the levels it covers and how fast it comes up.
    /// </summary>
    public class BaseMaterial
    {
        /// <summary>
        /// The material's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Starting power.
        /// </summary>
        public double BasePower { get; set; }

        /// <summary>
        /// Lowest level the material is used at.
        /// </summary>
        public int MinLevel { get; set; }

        /// <summary>
        /// Highest level the material is used at; -1 for no cap.
        /// </summary>
        public int MaxLevel { get; set; }

        /// <summary>
        /// How fast the material's power rises.
        /// </summary>
        public double Scalar { get; set; }
    }
}
