using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// The songs and whether each one loops, paired by index.
    /// </summary>
    public class MusicTypeList
    {
        /// <summary>
        /// Song cue names.
        /// </summary>
        public List<string> SongNames { get; set; } = new List<string>();

        /// <summary>
        /// "True" or "False" per song: whether it loops.
        /// </summary>
        public List<string> SongLoops { get; set; } = new List<string>();
    }
}
