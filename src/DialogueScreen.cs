using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Popup showing a title and a block of text, closed with a button.
    /// </summary>
    class DialogueScreen : GameScreen
    {
        #region Properties

        /// <summary>
        /// Title of the dialogue.
        /// </summary>
        public string TitleText { get; set; }

        /// <summary>
        /// Body text of the dialogue.
        /// </summary>
        public string DialogueText { get; set; }

        #endregion

        #region GameScreen Overrides

        /// <summary>
        /// Loads the dialogue textures.
        /// </summary>
        public override void LoadContent()
        {
            throw new NotImplementedException("[screens]");
        }

        /// <summary>
        /// Closes the dialogue on its button or Back.
        /// </summary>
        public override void HandleInput()
        {
            throw new NotImplementedException("[screens]");
        }

        /// <summary>
        /// Draws the title, the wrapped text and the button.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            throw new NotImplementedException("[screens]");
        }

        #endregion
    }
}
