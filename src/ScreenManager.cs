using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Game component that keeps the stack of screens and updates, feeds input to and draws them.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        #region Fields

        /// <summary>
        /// Left edge of the letterboxed 800x480 render target in the window.
        /// </summary>
        public int xDiff;

        /// <summary>
        /// Top edge of the letterboxed 800x480 render target in the window.
        /// </summary>
        public int yDiff;

        /// <summary>
        /// Width of the letterboxed 800x480 render target in the window.
        /// </summary>
        public int width;

        /// <summary>
        /// Height of the letterboxed 800x480 render target in the window.
        /// </summary>
        public int height;

        #endregion

        #region Properties

        /// <summary>
        /// The sprite batch shared by all screens.
        /// </summary>
        public SpriteBatch SpriteBatch { get; private set; }

        /// <summary>
        /// Whether a popup already drew the fullscreen fade this frame.
        /// </summary>
        public bool FadedoutTextureDrawn { get; set; }

        #endregion

        #region Initialization

        /// <summary>
        /// Creates the screen manager for a game.
        /// </summary>
        public ScreenManager(Game game)
            : base(game)
        {
        }

        #endregion

        #region Screens

        /// <summary>
        /// Adds a screen to the top of the stack and loads its content.
        /// </summary>
        public void AddScreen(GameScreen screen)
        {
            throw new NotImplementedException("[screens]");
        }

        /// <summary>
        /// Removes a screen at once, without a transition.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            throw new NotImplementedException("[screens]");
        }

        /// <summary>
        /// Returns a snapshot of the current screens, bottom first.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            throw new NotImplementedException("[screens]");
        }

        /// <summary>
        /// Waits for the worker threads the screens started.
        /// </summary>
        public void JoinThreads()
        {
            throw new NotImplementedException("[screens]");
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Begins the shared sprite batch without a scaling transform and returns it.
        /// </summary>
        public SpriteBatch GetAndBeginSpriteBatchNoScale(SpriteSortMode sortMode = SpriteSortMode.Deferred, BlendState blendState = null)
        {
            throw new NotImplementedException("[screens]");
        }

        /// <summary>
        /// Recomputes the letterbox rectangle from the window size and the ad height.
        /// </summary>
        public void UpdateViewPort()
        {
            throw new NotImplementedException("[screens]");
        }

        #endregion
    }
}
