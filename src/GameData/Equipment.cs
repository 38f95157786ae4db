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
        /// Whether the character's class can use this equipment: its class Name is in SupportedClasses,
        /// or SupportedClasses is empty.
        /// </summary>
        public bool CheckClassRestrictions(FightingCharacter character)
        {
            // No list, or an empty one, means every class.
            if (SupportedClasses == null || SupportedClasses.Count == 0)
            {
                return true;
            }
            return character.CharacterClass != null && SupportedClasses.Contains(character.CharacterClass.Name);
        }

        /// <summary>
        /// Whether the character's level is high enough for this equipment.
        /// </summary>
        public bool CheckLevelRestrictions(FightingCharacter character)
        {
            return character.CharacterLevel >= MinimumCharacterLevel;
        }
    }
}
