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
        #region Fields

        /// <summary>
        /// Position in the transition: 0 is fully shown, 1 is fully hidden.
        /// </summary>
        private float transitionPosition = 1;

        /// <summary>
        /// Whether a screen above this one has the focus, as last passed to Update.
        /// </summary>
        private bool otherScreenHasFocus;

        #endregion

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
            get { return 1f - transitionPosition; }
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
            get
            {
                return !otherScreenHasFocus &&
                    (ScreenState == ScreenState.TransitionOn || ScreenState == ScreenState.Active);
            }
        }

        /// <summary>
        /// The manager this screen belongs to; set when the screen is added.
        /// </summary>
        public ScreenManager ScreenManager { get; internal set; }

        /// <summary>
        /// The screen's own touch boxes, in the order they were added. The ScreenManager registers
        /// them with InputScreen while the screen has the focus.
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
        /// Releases the screen's content when it is removed.
        /// </summary>
        public virtual void UnloadContent()
        {
        }

        /// <summary>
        /// Handles input; only called while the screen has the focus.
        /// </summary>
        public virtual void HandleInput()
        {
        }

        /// <summary>
        /// Updates the screen and advances its transition. Called every frame, whether or not the
        /// screen has the focus or is covered.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (IsExiting)
            {
                // An exiting screen fades off and is removed once the fade is done.
                ScreenState = ScreenState.TransitionOff;

                if (!UpdateTransition(gameTime, TransitionOffTime, 1))
                {
                    ScreenManager.RemoveScreen(this);
                }
            }
            else if (coveredByOtherScreen)
            {
                // A covered screen fades off and then stays hidden (not drawn).
                if (UpdateTransition(gameTime, TransitionOffTime, 1))
                {
                    ScreenState = ScreenState.TransitionOff;
                }
                else
                {
                    ScreenState = ScreenState.Hidden;
                }
            }
            else
            {
                // Otherwise it fades on and becomes active.
                if (UpdateTransition(gameTime, TransitionOnTime, -1))
                {
                    ScreenState = ScreenState.TransitionOn;
                }
                else
                {
                    ScreenState = ScreenState.Active;
                }
            }
        }

        /// <summary>
        /// Moves the transition position; returns false once it has reached its end.
        /// </summary>
        private bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            // A zero time completes the transition in one frame.
            float transitionDelta;
            if (time == TimeSpan.Zero)
            {
                transitionDelta = 1;
            }
            else
            {
                transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);
            }

            transitionPosition += transitionDelta * direction;

            if ((direction < 0 && transitionPosition <= 0) || (direction > 0 && transitionPosition >= 1))
            {
                transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Draws the screen.
        /// </summary>
        public virtual void Draw(GameTime gameTime)
        {
        }

        /// <summary>
        /// Starts the screen's exit: transitions it off, or removes it at once when it has no
        /// transition-off time. Exiting is raised once; later calls do nothing.
        /// </summary>
        public void ExitScreen()
        {
            if (IsExiting)
            {
                return;
            }

            IsExiting = true;

            if (Exiting != null)
            {
                Exiting(this, EventArgs.Empty);
            }

            if (TransitionOffTime == TimeSpan.Zero)
            {
                ScreenManager.RemoveScreen(this);
            }
        }

        #endregion
    }
}
