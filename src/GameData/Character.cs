using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// TODO
    /// </summary>
    public class Character
    {
        /// <summary>
        /// What a character is doing, on the map and in combat.
        /// </summary>
        public enum CharacterState
        {
            Still,
            Walking,
            Normal,
            Waiting,
            Readying,
            Casting,
            Hit,
            Dead
        }
    }
}
