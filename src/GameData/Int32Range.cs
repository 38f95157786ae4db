using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A range of whole numbers that a random value is drawn from.
    /// </summary>
    public struct Int32Range
    {
        /// <summary>
        /// The lowest value.
        /// </summary>
        public int Minimum;

        /// <summary>
        /// The highest value.
        /// </summary>
        public int Maximum;

        /// <summary>
        /// Creates a range from its lowest and highest values.
        /// </summary>
        public Int32Range(int minimum, int maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        /// <summary>
        /// Draws a random value from Minimum to Maximum, both included.
        /// </summary>
        public int GenerateValue(Random random)
        {
            return random.Next(Minimum, Math.Max(Minimum, Maximum) + 1);
        }
    }
}
