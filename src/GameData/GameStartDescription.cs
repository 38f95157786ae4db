using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// How a new game starts: the first map, the players and the quest line.
    /// </summary>
    public class GameStartDescription
    {
        /// <summary>
        /// The content name of the first map.
        /// </summary>
        public string MapContentName { get; set; }

        /// <summary>
        /// The content names of the players.
        /// </summary>
        public List<string> PlayerContentNames { get; set; } = new List<string>();

        /// <summary>
        /// The content name of the quest line.
        /// </summary>
        public string QuestLineContentName { get; set; }
    }
}
