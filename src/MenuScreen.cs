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
        /// Moves the highlight and raises the selected entry's Selected event.
        /// </summary>
        public override void HandleInput()
        {
            throw new NotImplementedException("[screens]");
        }

        #endregion
    }
}
