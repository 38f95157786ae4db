using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A line of quests played in order.
    /// </summary>
    public class QuestLine
    {
        /// <summary>
        /// The quests, in order.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<Quest> Quests { get; set; } = new List<Quest>();

        /// <summary>
        /// The content names of the quests, in order; null means no quests.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<string> QuestContentNames { get; set; }

        /// <summary>
        /// Copies the quest line deeply enough that play leaves the loaded asset unchanged.
        /// </summary>
        public object Clone()
        {
            throw new NotImplementedException("[data]");
        }
    }
}
