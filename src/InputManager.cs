using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Reads touch, mouse, keyboard and gamepad each frame and maps them to game actions.
    /// </summary>
    public static class InputManager
    {
        #region Action Enumeration

        /// <summary>
        /// The actions the game reacts to.
        /// </summary>
        public enum Action
        {
            Ok,
            Back,
            MainMenu,
            CursorUp,
            CursorDown,
            PageLeft,
            PageRight,
            TakeView,
            DropUnEquip,
            MoveCharacterUp,
            MoveCharacterDown
        }

        #endregion

        #region Touch

        /// <summary>
        /// Position of the current (or just released) touch in 800x480 coordinates; X is -1 when there is none.
        /// </summary>
        public static Vector2 CurrentTouch { get; private set; }

        /// <summary>
        /// Whether a tap was completed anywhere this frame.
        /// </summary>
        public static bool IsTouchTriggered()
        {
            throw new NotImplementedException("[screens]");
        }

        #endregion

        #region Lifecycle

        /// <summary>
        /// Keeps the screen manager for coordinate scaling and sets up the touch boxes.
        /// </summary>
        public static void Initialize(ScreenManager screenManager)
        {
            throw new NotImplementedException("[screens]");
        }

        /// <summary>
        /// Reads this frame's input state.
        /// </summary>
        public static void Update()
        {
            throw new NotImplementedException("[screens]");
        }

        #endregion

        #region Actions

        /// <summary>
        /// Whether the action was pressed this frame.
        /// </summary>
        public static bool IsActionTriggered(Action action)
        {
            throw new NotImplementedException("[screens]");
        }

        #endregion
    }
}
