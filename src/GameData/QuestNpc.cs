using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A non-player character on a map who gives out quests.
    /// </summary>
    public class QuestNpc : Character
    {
    }
}
