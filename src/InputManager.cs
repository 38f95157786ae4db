using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Reads the mouse and the keyboard each frame and maps them to game actions. The left mouse
    /// button is the touch: its window position is mapped back into the 800x480 screen through
    /// the ScreenManager's letterbox rectangle and fed to InputScreen's boxes.
    /// </summary>
    /// <remarks>
    /// Keys for each action:
    /// Ok = Enter, Space; Back = Escape, Backspace; MainMenu = M, F1;
    /// CursorUp/CursorDown = Up, Down; PageLeft/PageRight = Q, PageUp / E, PageDown;
    /// TakeView = V, Tab; DropUnEquip = Delete, X;
    /// MoveCharacterUp/Down/Left/Right = Up/W, Down/S, Left/A, Right/D.
    /// </remarks>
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
            MoveCharacterDown,
            MoveCharacterLeft,
            MoveCharacterRight
        }

        #endregion

        #region Key Mapping

        /// <summary>
        /// The keys that trigger each action (see the class remarks).
        /// </summary>
        private static readonly Dictionary<Action, Keys[]> actionKeys = new Dictionary<Action, Keys[]>
        {
            { Action.Ok, new[] { Keys.Enter, Keys.Space } },
            { Action.Back, new[] { Keys.Escape, Keys.Back } },
            { Action.MainMenu, new[] { Keys.M, Keys.F1 } },
            { Action.CursorUp, new[] { Keys.Up } },
            { Action.CursorDown, new[] { Keys.Down } },
            { Action.PageLeft, new[] { Keys.Q, Keys.PageUp } },
            { Action.PageRight, new[] { Keys.E, Keys.PageDown } },
            { Action.TakeView, new[] { Keys.V, Keys.Tab } },
            { Action.DropUnEquip, new[] { Keys.Delete, Keys.X } },
            { Action.MoveCharacterUp, new[] { Keys.Up, Keys.W } },
            { Action.MoveCharacterDown, new[] { Keys.Down, Keys.S } },
            { Action.MoveCharacterLeft, new[] { Keys.Left, Keys.A } },
            { Action.MoveCharacterRight, new[] { Keys.Right, Keys.D } }
        };

        #endregion

        #region Fields

        private static ScreenManager screenManager;

        private static KeyboardState currentKeyboardState;
        private static KeyboardState previousKeyboardState;

        private static bool isTouched;
        private static bool wasTouched;

        #endregion

        #region Touch

        /// <summary>
        /// Position of the current (or just released) touch in 800x480 coordinates; X is -1 when there is none.
        /// </summary>
        public static Vector2 CurrentTouch { get; private set; } = new Vector2(-1, -1);

        /// <summary>
        /// Whether a tap was completed anywhere this frame.
        /// </summary>
        public static bool IsTouchTriggered()
        {
            return wasTouched && !isTouched;
        }

        #endregion

        #region Lifecycle

        /// <summary>
        /// Keeps the screen manager for coordinate scaling and sets up the touch boxes.
        /// </summary>
        public static void Initialize(ScreenManager screenManager)
        {
            InputManager.screenManager = screenManager;
            InputScreen.Initialize();

            currentKeyboardState = previousKeyboardState = new KeyboardState();
            isTouched = wasTouched = false;
            CurrentTouch = new Vector2(-1, -1);
        }

        /// <summary>
        /// Reads this frame's input state.
        /// </summary>
        public static void Update()
        {
            Update(Mouse.GetState(), Keyboard.GetState());
        }

        /// <summary>
        /// Takes this frame's mouse and keyboard state and updates the touch boxes.
        /// </summary>
        internal static void Update(MouseState mouseState, KeyboardState keyboardState)
        {
            previousKeyboardState = currentKeyboardState;
            currentKeyboardState = keyboardState;

            wasTouched = isTouched;
            isTouched = mouseState.LeftButton == ButtonState.Pressed;

            if (isTouched)
            {
                // Window pixels to 800x480: remove the letterbox offset, then undo its scale.
                CurrentTouch = new Vector2(
                    (mouseState.X - screenManager.xDiff) * (float)InfiniteCaveGame.DISPLAY_WIDTH / screenManager.width,
                    (mouseState.Y - screenManager.yDiff) * (float)InfiniteCaveGame.DISPLAY_HEIGHT / screenManager.height);
            }
            else if (!wasTouched)
            {
                // The position is kept on the release frame, when boxes become triggered, and
                // cleared on the frame after.
                CurrentTouch = new Vector2(-1, -1);
            }

            InputScreen.Update(isTouched, (int)CurrentTouch.X, (int)CurrentTouch.Y, isTouched && !wasTouched);
        }

        #endregion

        #region Actions

        /// <summary>
        /// Whether the action was pressed this frame.
        /// </summary>
        public static bool IsActionTriggered(Action action)
        {
            foreach (Keys key in actionKeys[action])
            {
                if (currentKeyboardState.IsKeyDown(key) && !previousKeyboardState.IsKeyDown(key))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Whether a key of the action is held down this frame (walking goes on while it is held).
        /// </summary>
        public static bool IsActionPressed(Action action)
        {
            foreach (Keys key in actionKeys[action])
            {
                if (currentKeyboardState.IsKeyDown(key))
                {
                    return true;
                }
            }

            return false;
        }

        #endregion
    }
}
