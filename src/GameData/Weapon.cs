using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A weapon, with the sound cues it plays in combat.
    /// </summary>
    public class Weapon : Equipment
    {
        /// <summary>
        /// Cue played when the weapon swings.
        /// </summary>
        public string SwingCueName { get; set; }

        /// <summary>
        /// Cue played when the weapon hits.
        /// </summary>
        public string HitCueName { get; set; }

        /// <summary>
        /// Cue played when the weapon is blocked.
        /// </summary>
        public string BlockCueName { get; set; }
    }
}
