using System;
using System.Collections.Generic;
using System.Linq;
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
        /// Copies the quest line deeply enough that play leaves the loaded asset unchanged: each
        /// quest is copied (stage, entries, chests, requirements). Quests are loaded from
        /// QuestContentNames (full asset names) when none are given inline.
        /// </summary>
        public object Clone()
        {
            // Quests not given inline are loaded from their names.
            List<Quest> quests = Quests;
            if ((quests == null || quests.Count == 0) && QuestContentNames != null)
            {
                quests = QuestContentNames.Select(name => GearGenerator.ContentManager.Load<Quest>(name)).ToList();
            }
            QuestLine copy = new QuestLine();
            copy.Quests = (quests ?? new List<Quest>()).Select(quest => quest.Clone()).ToList();
            // Session counts the line's quests by QuestContentNames, so it must match Quests.
            copy.QuestContentNames = QuestContentNames != null && QuestContentNames.Count == copy.Quests.Count ?
                new List<string>(QuestContentNames) :
                copy.Quests.Select((quest, index) => index.ToString()).ToList();
            return copy;
        }
    }
}
