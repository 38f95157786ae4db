using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// Gear that is worn: weapons and armor.
    /// </summary>
    public class Equipment : Gear
    {
        /// <summary>
        /// Whether the character's class can use this equipment.
        /// </summary>
        public bool CheckClassRestrictions(FightingCharacter character)
        {
            throw new NotImplementedException("[data]");
        }

        /// <summary>
        /// Whether the character's level is high enough for this equipment.
        /// </summary>
        public bool CheckLevelRestrictions(FightingCharacter character)
        {
            throw new NotImplementedException("[data]");
        }
    }
}
