using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Dialogue with a quest character, depending on the quest's stage. Session.UpdateQuest
    /// starts each quest (Beginning, then Active at once), counts its requirements and, once they
    /// are met, makes it Rewardable or sends the party to its destination map; the one step it
    /// leaves to others is DestinationMap to Rewardable: the party reports to the quest character
    /// on the destination map, and closing that dialogue makes the quest Rewardable, so that
    /// Session hands out the rewards.
    /// </summary>
    class QuestNpcScreen : NpcScreen<QuestNpc>
    {
        #region Fields

        /// <summary>
        /// Whether closing the dialogue completes the quest (DestinationMap reached).
        /// </summary>
        private bool completesQuest;

        #endregion

        #region Initialization

        /// <summary>
        /// Creates the dialogue for a quest character's map entry.
        /// </summary>
        public QuestNpcScreen(MapEntry<QuestNpc> mapEntry)
            : base(mapEntry)
        {
            DialogueText = GetDialogue();
            Exiting += QuestNpcScreen_Exiting;
        }

        #endregion

        #region Dialogue

        /// <summary>
        /// What the quest character says about the current quest.
        /// </summary>
        private string GetDialogue()
        {
            string speaker = character.Name + ": ";
            Quest quest = Session.Quest;
            completesQuest = false;

            if (Session.IsQuestLineComplete)
            {
                return speaker + "You have done all I asked of you. The cave is yours to explore.";
            }
            if (quest == null)
            {
                return speaker + "Welcome, adventurers. Come and see me when you are settled.";
            }

            StringBuilder text = new StringBuilder();
            if (Session.QuestLine != null)
            {
                text.Append("Quest " + (Session.CurrentQuestIndex + 1) + " of " + Session.QuestLine.Quests.Count + "\n");
            }

            switch (quest.Stage)
            {
                case Quest.QuestStage.Beginning:
                case Quest.QuestStage.Active:
                    text.Append(speaker + "Here is what I need from you:");
                    foreach (QuestRequirement<Monster> requirement in quest.MonsterRequirements)
                    {
                        text.Append("\n  Defeat " + requirement.Count + " " + requirement.Content.Name +
                            " (" + Math.Min(requirement.CompletedCount, requirement.Count) + " done)");
                    }
                    foreach (QuestRequirement<Gear> requirement in quest.GearRequirements)
                    {
                        text.Append("\n  Bring " + requirement.Count + " " + requirement.Content.Name +
                            " (" + Math.Min(requirement.CompletedCount, requirement.Count) + " held)");
                    }
                    break;

                case Quest.QuestStage.DestinationMap:
                    if (TileEngine.Map != null && TileEngine.Map.AssetName.EndsWith(quest.DestinationMapContentName))
                    {
                        // The party has reported where the quest told it to.
                        completesQuest = true;
                        text.Append(string.IsNullOrEmpty(quest.CompletionMessage) ?
                            speaker + "Well done! Your reward is waiting." :
                            quest.CompletionMessage);
                    }
                    else
                    {
                        text.Append(speaker + "You have done what I asked. Now go to " +
                            Path.GetFileName(quest.DestinationMapContentName.Replace('\\', '/')) + ".");
                    }
                    break;

                case Quest.QuestStage.Rewardable:
                    text.Append(speaker + "Well done! Your reward is waiting.");
                    break;
            }
            return text.ToString();
        }

        /// <summary>
        /// Completes a quest whose party has reported at its destination, as the dialogue closes
        /// (its button, Ok or Back), so that Session's next update hands out the rewards.
        /// </summary>
        private void QuestNpcScreen_Exiting(object sender, EventArgs e)
        {
            Quest quest = Session.Quest;
            if (completesQuest && quest != null && quest.Stage == Quest.QuestStage.DestinationMap)
            {
                quest.Stage = Quest.QuestStage.Rewardable;
            }
        }

        #endregion
    }
}
