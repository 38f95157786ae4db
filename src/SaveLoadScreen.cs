using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// TODO
    /// </summary>
    class SaveLoadScreen : GameScreen
    {
        /// <summary>
        /// Whether the screen saves into a slot or loads from one.
        /// </summary>
        public enum SaveLoadScreenMode
        {
            Save,
            Load
        }
    }
}
