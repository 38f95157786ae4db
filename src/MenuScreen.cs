using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Base screen for a menu of selectable entries, each with its own touch box.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Index of the highlighted entry.
        /// </summary>
        protected int selectedEntry;

        /// <summary>
        /// Set by a subclass when its select button was pressed this frame.
        /// </summary>
        protected bool selectButtonActivated;

        #endregion

        #region Properties

        /// <summary>
        /// The menu's entries; entry i belongs to input box i.
        /// </summary>
        protected IList<MenuEntry> MenuEntries { get; } = new List<MenuEntry>();

        /// <summary>
        /// The highlighted entry, or null when the index is out of range.
        /// </summary>
        protected MenuEntry SelectedMenuEntry
        {
            get
            {
                if (selectedEntry < 0 || selectedEntry >= MenuEntries.Count)
                {
                    return null;
                }

                return MenuEntries[selectedEntry];
            }
        }

        #endregion

        #region Input

        /// <summary>
        /// Adds the touch box of a menu entry; menu boxes are added first, in entry order.
        /// </summary>
        protected void AddMenuBox(InputBox box)
        {
            InputBoxes.Add(box);
        }

        /// <summary>
        /// Moves the highlight and raises the selected entry's Selected event. A tap released on
        /// an entry's box selects it; pressing or hovering a box only highlights it. The cursor
        /// keys move the highlight (stopping at the first and last entries); Ok, or a subclass's
        /// select button (selectButtonActivated), selects the highlighted entry.
        /// </summary>
        public override void HandleInput()
        {
            int oldSelectedEntry = selectedEntry;
            bool entryTriggered = false;

            // Entry i owns input box i.
            bool touched = false;
            for (int i = 0; i < MenuEntries.Count && !touched; i++)
            {
                if (InputBoxes[i].IsTriggered())
                {
                    selectedEntry = i;
                    entryTriggered = true;
                    touched = true;
                }
                else if (InputBoxes[i].IsDown())
                {
                    selectedEntry = i;
                    touched = true;
                }
            }

            // A hover moves the highlight only when no entry is pressed.
            for (int i = 0; i < MenuEntries.Count && !touched; i++)
            {
                if (InputBoxes[i].IsHover())
                {
                    selectedEntry = i;
                    touched = true;
                }
            }

            if (InputManager.IsActionTriggered(InputManager.Action.CursorUp))
            {
                selectedEntry = Math.Max(0, selectedEntry - 1);
            }
            else if (InputManager.IsActionTriggered(InputManager.Action.CursorDown))
            {
                selectedEntry = Math.Min(MenuEntries.Count - 1, selectedEntry + 1);
            }

            if (selectedEntry != oldSelectedEntry)
            {
                AudioManager.PlayCue("MenuMove");
            }

            if (entryTriggered || selectButtonActivated || InputManager.IsActionTriggered(InputManager.Action.Ok))
            {
                MenuEntry entry = SelectedMenuEntry;
                if (entry != null)
                {
                    entry.OnSelectEntry();
                }
            }

            selectButtonActivated = false;
        }

        #endregion
    }
}
