using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Base screen for a scrolling, selectable list of entries with title, buttons and description.
    /// </summary>
    abstract class ListScreen<T> : GameScreen
    {
        #region Combat Engine View

        /// <summary>
        /// Instance view of the static CombatEngine members that list screens read.
        /// </summary>
        protected sealed class CombatEngineView
        {
            /// <summary>
            /// Whether a combat is running.
            /// </summary>
            public bool IsActive
            {
                get { return global::InfiniteCave.CombatEngine.IsActive; }
            }

            /// <summary>
            /// The running combat's stat calculator.
            /// </summary>
            public StatCalculator StatCalculator
            {
                get { return global::InfiniteCave.CombatEngine.StatCalculator; }
            }

            /// <summary>
            /// Cost of a skill for a combatant in the running combat.
            /// </summary>
            public int EvaluateCost(Combatant c, ActiveSkill skill)
            {
                return global::InfiniteCave.CombatEngine.EvaluateCost(c, skill);
            }
        }

        /// <summary>
        /// The combat engine as seen from a list screen (instance access, as in this.CombatEngine.IsActive).
        /// </summary>
        protected CombatEngineView CombatEngine { get; } = new CombatEngineView();

        #endregion

        #region Fields

        /// <summary>
        /// Title of the screen.
        /// </summary>
        protected string titleText;

        /// <summary>
        /// Label of the back button; empty hides it.
        /// </summary>
        protected string backButtonText;

        /// <summary>
        /// Label of the select button; empty hides it.
        /// </summary>
        protected string selectButtonText;

        /// <summary>
        /// Label of the X button; empty hides it.
        /// </summary>
        protected string xButtonText;

        /// <summary>
        /// Label of the Y button; empty hides it.
        /// </summary>
        protected string yButtonText;

        /// <summary>
        /// Label of the left trigger button; empty hides it.
        /// </summary>
        protected string leftTriggerText;

        /// <summary>
        /// Label of the right trigger button; empty hides it.
        /// </summary>
        protected string rightTriggerText;

        /// <summary>
        /// Message shown instead of the list when not null.
        /// </summary>
        protected string errorString;

        /// <summary>
        /// Whether the party's gold is drawn.
        /// </summary>
        protected bool drawGold = true;

        /// <summary>
        /// Whether tapping a row selects it at once instead of only highlighting it.
        /// </summary>
        protected bool selectOnActionTriggered;

        /// <summary>
        /// Whether the Y button can be pressed.
        /// </summary>
        protected bool yButtonEnabled = true;

        /// <summary>
        /// Colour of the select button label.
        /// </summary>
        protected Color selectButtonColor = Color.White;

        /// <summary>
        /// Scale of the select button label.
        /// </summary>
        protected float selectButtonScalar = 1f;

        /// <summary>
        /// Origin of the column headers; rows are drawn below it.
        /// </summary>
        protected Vector2 listEntryStartPosition;

        /// <summary>
        /// Where the selected entry's description is drawn.
        /// </summary>
        protected Vector2 descriptionTextPosition;

        /// <summary>
        /// Offset of an entry's icon within its row.
        /// </summary>
        protected Vector2 iconOffset;

        #endregion

        #region Properties

        /// <summary>
        /// Index of the selected entry.
        /// </summary>
        protected int SelectedIndex { get; set; }

        #endregion

        #region Data and Drawing Overridables

        /// <summary>
        /// The entries to list; read afresh every frame.
        /// </summary>
        public abstract ReadOnlyCollection<T> GetDataList();

        /// <summary>
        /// Draws one row.
        /// </summary>
        protected abstract void DrawEntry(T entry, Vector2 position, bool isSelected);

        /// <summary>
        /// Draws the description of the selected entry.
        /// </summary>
        protected abstract void DrawSelectedDescription(T entry);

        /// <summary>
        /// Draws the column headers.
        /// </summary>
        protected abstract void DrawColumnHeaders();

        #endregion

        #region Button Overridables

        /// <summary>
        /// Called when an entry is chosen with the select button.
        /// </summary>
        protected virtual void SelectTriggered(T entry)
        {
        }

        /// <summary>
        /// Called when the Y button is pressed on an entry.
        /// </summary>
        protected virtual void ButtonYPressed(T entry)
        {
        }

        /// <summary>
        /// Called when the X button is pressed on an entry.
        /// </summary>
        protected virtual void ButtonXPressed(T entry)
        {
        }

        /// <summary>
        /// Called when the back button is pressed; closes the screen by default.
        /// </summary>
        protected virtual void BackTriggered()
        {
            ExitScreen();
        }

        /// <summary>
        /// Called when the left trigger is pressed.
        /// </summary>
        protected virtual void PageScreenLeft()
        {
        }

        /// <summary>
        /// Called when the right trigger is pressed.
        /// </summary>
        protected virtual void PageScreenRight()
        {
        }

        #endregion

        #region List Helpers

        /// <summary>
        /// Scrolls so that the entry at index is the first visible row.
        /// </summary>
        protected void EnsureVisible(int index)
        {
            throw new NotImplementedException("[screens]");
        }

        /// <summary>
        /// Rebuilds the row touch boxes after the list changed.
        /// </summary>
        protected void UpdateListBoxes()
        {
            throw new NotImplementedException("[screens]");
        }

        /// <summary>
        /// Rebuilds the trigger button touch boxes after their labels changed.
        /// </summary>
        protected void UpdateTriggerBoxes()
        {
            throw new NotImplementedException("[screens]");
        }

        #endregion

        #region GameScreen Overrides

        /// <summary>
        /// Loads the list textures and lays out the rows and buttons.
        /// </summary>
        public override void LoadContent()
        {
            throw new NotImplementedException("[screens]");
        }

        /// <summary>
        /// Handles row, button and trigger input.
        /// </summary>
        public override void HandleInput()
        {
            throw new NotImplementedException("[screens]");
        }

        /// <summary>
        /// Draws the headers, the visible rows, the description and the buttons.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            throw new NotImplementedException("[screens]");
        }

        #endregion
    }
}
