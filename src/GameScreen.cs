using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Base class of every screen the ScreenManager stacks, updates and draws.
    /// </summary>
    public abstract class GameScreen
    {
        #region Properties

        /// <summary>
        /// Whether the screen is a popup that leaves the screens below it visible.
        /// </summary>
        public bool IsPopup { get; protected set; }

        /// <summary>
        /// How long the screen takes to transition on when it is added.
        /// </summary>
        public TimeSpan TransitionOnTime { get; protected set; }

        /// <summary>
        /// How long the screen takes to transition off when it exits.
        /// </summary>
        public TimeSpan TransitionOffTime { get; protected set; }

        /// <summary>
        /// Opacity of the screen during its transition, from 0 (hidden) to 1 (fully shown).
        /// </summary>
        public float TransitionAlpha
        {
            get { throw new NotImplementedException("[screens]"); }
        }

        /// <summary>
        /// Stage of the screen's show or hide transition.
        /// </summary>
        public ScreenState ScreenState { get; protected set; } = ScreenState.TransitionOn;

        /// <summary>
        /// Whether the screen is exiting and about to be removed.
        /// </summary>
        public bool IsExiting { get; protected internal set; }

        /// <summary>
        /// Whether the screen has the focus and reacts to input.
        /// </summary>
        public bool IsActive
        {
            get { throw new NotImplementedException("[screens]"); }
        }

        /// <summary>
        /// The manager this screen belongs to; set when the screen is added.
        /// </summary>
        public ScreenManager ScreenManager { get; internal set; }

        /// <summary>
        /// The screen's own touch boxes, in the order they were added.
        /// </summary>
        protected internal List<InputBox> InputBoxes { get; } = new List<InputBox>();

        #endregion

        #region Events

        /// <summary>
        /// Raised when the screen starts exiting.
        /// </summary>
        public event EventHandler<EventArgs> Exiting;

        #endregion

        #region Input Boxes

        /// <summary>
        /// Adds a touch box to this screen's boxes.
        /// </summary>
        protected void AddInputBox(InputBox box)
        {
            InputBoxes.Add(box);
        }

        /// <summary>
        /// Adds several touch boxes to this screen's boxes.
        /// </summary>
        protected void AddInputBox(List<InputBox> boxes)
        {
            InputBoxes.AddRange(boxes);
        }

        #endregion

        #region Lifecycle

        /// <summary>
        /// Loads the screen's content.
        /// </summary>
        public virtual void LoadContent()
        {
        }

        /// <summary>
        /// Handles input; only called while the screen has the focus.
        /// </summary>
        public virtual void HandleInput()
        {
        }

        /// <summary>
        /// Updates the screen and advances its transition.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            throw new NotImplementedException("[screens]");
        }

        /// <summary>
        /// Draws the screen.
        /// </summary>
        public virtual void Draw(GameTime gameTime)
        {
        }

        /// <summary>
        /// Starts the screen's exit: transitions it off, or removes it at once.
        /// </summary>
        public void ExitScreen()
        {
            throw new NotImplementedException("[screens]");
        }

        #endregion
    }
}
