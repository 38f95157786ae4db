using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Popup message: a confirmation raising Accepted, a one-button notice, or a buttonless loading box.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        #region Fields

        private string title;
        private string message;
        private string buttonText;
        private bool includeUsageText;

        #endregion

        #region Events

        /// <summary>
        /// Raised when the message is confirmed.
        /// </summary>
        public event EventHandler<EventArgs> Accepted;

        #endregion

        #region Initialization

        /// <summary>
        /// Creates a confirmation box; the meaning of the flag is not known from its callers (all pass false).
        /// </summary>
        public MessageBoxScreen(string message, bool includeUsageText)
        {
            this.message = message;
            this.includeUsageText = includeUsageText;
        }

        /// <summary>
        /// Creates a box without buttons, closed by its owner through ExitScreen.
        /// </summary>
        public MessageBoxScreen(string title, string message)
        {
            this.title = title;
            this.message = message;
        }

        /// <summary>
        /// Creates a notice with a single button.
        /// </summary>
        public MessageBoxScreen(string title, string message, string buttonText)
        {
            this.title = title;
            this.message = message;
            this.buttonText = buttonText;
        }

        #endregion

        #region GameScreen Overrides

        /// <summary>
        /// Loads the box textures and lays out the buttons.
        /// </summary>
        public override void LoadContent()
        {
            throw new NotImplementedException("[screens]");
        }

        /// <summary>
        /// Raises Accepted or closes the box.
        /// </summary>
        public override void HandleInput()
        {
            throw new NotImplementedException("[screens]");
        }

        /// <summary>
        /// Draws the faded background, the box, the text and the buttons.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            throw new NotImplementedException("[screens]");
        }

        #endregion
    }
}
