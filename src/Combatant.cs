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
    public abstract class Combatant
    {
        public abstract FightingCharacter Character { get; }

        public abstract Character.CharacterState State { get; set; }

        public abstract AnimatingSprite CombatSprite { get; }

        public virtual void Update(GameTime gameTime)
        {
        }
    }
}
