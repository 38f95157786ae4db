using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Dialogue with a quest character, depending on the quest's stage.
    /// </summary>
    class QuestNpcScreen : NpcScreen<QuestNpc>
    {
        #region Initialization

        /// <summary>
        /// Creates the dialogue for a quest character's map entry.
        /// </summary>
        public QuestNpcScreen(MapEntry<QuestNpc> mapEntry)
            : base(mapEntry)
        {
        }

        #endregion

        #region GameScreen Overrides

        /// <summary>
        /// Loads the dialogue textures.
        /// </summary>
        public override void LoadContent()
        {
            throw new NotImplementedException("[world]");
        }

        /// <summary>
        /// Advances the quest or closes the dialogue.
        /// </summary>
        public override void HandleInput()
        {
            throw new NotImplementedException("[world]");
        }

        /// <summary>
        /// Draws the quest character's dialogue and buttons.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            throw new NotImplementedException("[world]");
        }

        #endregion
    }
}
