using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A consumable piece of gear, used through its skill's main active.
    /// </summary>
    public class Item : Gear
    {
    }
}
