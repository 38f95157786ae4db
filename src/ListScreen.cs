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

        /// <summary>
        /// Index of the first visible entry.
        /// </summary>
        private int firstVisibleIndex;

        private Texture2D fadeTexture;
        private Texture2D backgroundTexture;
        private Texture2D plankTexture;
        private Vector2 plankPosition;
        private Texture2D buttonTexture;
        private Texture2D highlightTexture;
        private Texture2D scrollUpTexture;
        private Texture2D scrollDownTexture;
        private Texture2D goldIconTexture;

        /// <summary>
        /// One touch box per visible row, then the buttons, triggers and scroll arrows.
        /// </summary>
        private InputBox[] rowBoxes;
        private InputBox backBox;
        private InputBox selectBox;
        private InputBox xBox;
        private InputBox yBox;
        private InputBox leftTriggerBox;
        private InputBox rightTriggerBox;
        private InputBox scrollUpBox;
        private InputBox scrollDownBox;

        /// <summary>
        /// Button, trigger, scroll arrow and gold positions, shared with the statistics screen's
        /// layout.
        /// </summary>
        private readonly Vector2 backButtonPosition = new Vector2(50, 437);
        private readonly Vector2 xButtonPosition = new Vector2(163, 437);
        private readonly Vector2 yButtonPosition = new Vector2(556, 437);
        private readonly Vector2 selectButtonPosition = new Vector2(669, 437);
        private readonly Vector2 leftTriggerPosition = new Vector2(127, 45);
        private readonly Vector2 rightTriggerPosition = new Vector2(563, 45);
        private readonly Vector2 scrollUpPosition = new Vector2(723, 133);
        private readonly Vector2 scrollDownPosition = new Vector2(723, 300);
        private readonly Vector2 goldIconPosition = new Vector2(306, 432);
        private readonly Vector2 goldPosition = new Vector2(378, 442);

        /// <summary>
        /// Rows shown at once, the pitch between them, and the first row's offset below the column
        /// headers. Five rows of 40 pixels end above the description at y = 333.
        /// </summary>
        private const int maximumVisibleRows = 5;
        private const int rowSpacing = 40;
        private const int firstRowOffset = 22;

        /// <summary>
        /// The highlight starts this far left of a row.
        /// </summary>
        private const int highlightLeftOffset = 13;

        #endregion

        #region Properties

        /// <summary>
        /// Index of the selected entry.
        /// </summary>
        protected int SelectedIndex { get; set; }

        #endregion

        #region Initialization

        /// <summary>
        /// Sets the default layout and creates the touch boxes; their bounds are set in
        /// LoadContent. The data list is not read here: subclasses fill it after this runs.
        /// </summary>
        protected ListScreen()
        {
            listEntryStartPosition = new Vector2(100, 108);
            descriptionTextPosition = new Vector2(50, 333);
            iconOffset = new Vector2(10, 4);

            rowBoxes = new InputBox[maximumVisibleRows];
            for (int i = 0; i < rowBoxes.Length; i++)
            {
                rowBoxes[i] = new InputBox();
                AddInputBox(rowBoxes[i]);
            }

            backBox = new InputBox();
            selectBox = new InputBox();
            xBox = new InputBox();
            yBox = new InputBox();
            leftTriggerBox = new InputBox();
            rightTriggerBox = new InputBox();
            scrollUpBox = new InputBox();
            scrollDownBox = new InputBox();

            AddInputBox(backBox);
            AddInputBox(selectBox);
            AddInputBox(xBox);
            AddInputBox(yBox);
            AddInputBox(leftTriggerBox);
            AddInputBox(rightTriggerBox);
            AddInputBox(scrollUpBox);
            AddInputBox(scrollDownBox);
        }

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
        /// Draws a description wrapped into lines below the list; nothing when it is empty.
        /// </summary>
        protected void DrawDescription(string description)
        {
            if (string.IsNullOrEmpty(description))
            {
                return;
            }

            Vector2 linePosition = descriptionTextPosition;
            foreach (string line in Fonts.BreakTextIntoList(description, Fonts.DescriptionFont, 620))
            {
                ScreenManager.SpriteBatch.DrawString(Fonts.DescriptionFont, line, linePosition, Fonts.DescriptionColor);
                linePosition.Y += Fonts.DescriptionFont.LineSpacing;
            }
        }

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
        /// Scrolls so that the entry at index is the first visible row, as far as the list allows.
        /// </summary>
        protected void EnsureVisible(int index)
        {
            firstVisibleIndex = index;
            ClampIndices(DataCount());
        }

        /// <summary>
        /// Rebuilds the row touch boxes after the list changed: rows with an entry get boxes, and
        /// the scroll arrows get boxes while the list is longer than the rows shown. May be called
        /// from another thread (the leaderboard's response).
        /// </summary>
        protected void UpdateListBoxes()
        {
            int count = DataCount();
            ClampIndices(count);

            int rowWidth = highlightTexture != null ? highlightTexture.Width : 0;
            for (int i = 0; i < rowBoxes.Length; i++)
            {
                if (firstVisibleIndex + i < count)
                {
                    Vector2 rowPosition = GetRowPosition(i);
                    rowBoxes[i].bounds = new Rectangle((int)rowPosition.X - highlightLeftOffset, (int)rowPosition.Y, rowWidth, rowSpacing);
                }
                else
                {
                    rowBoxes[i].bounds = Rectangle.Empty;
                }
            }

            if (count > maximumVisibleRows && scrollUpTexture != null)
            {
                scrollUpBox.SetBounds(scrollUpTexture, scrollUpPosition);
                scrollDownBox.SetBounds(scrollDownTexture, scrollDownPosition);
            }
            else
            {
                scrollUpBox.bounds = Rectangle.Empty;
                scrollDownBox.bounds = Rectangle.Empty;
            }
        }

        /// <summary>
        /// Rebuilds the trigger button touch boxes after their labels changed; a trigger without a
        /// label has no box.
        /// </summary>
        protected void UpdateTriggerBoxes()
        {
            if (buttonTexture == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(leftTriggerText))
            {
                leftTriggerBox.SetBounds(buttonTexture, leftTriggerPosition);
            }
            else
            {
                leftTriggerBox.bounds = Rectangle.Empty;
            }

            if (!string.IsNullOrEmpty(rightTriggerText))
            {
                rightTriggerBox.SetBounds(buttonTexture, rightTriggerPosition);
            }
            else
            {
                rightTriggerBox.bounds = Rectangle.Empty;
            }
        }

        /// <summary>
        /// Number of entries in the current data list.
        /// </summary>
        private int DataCount()
        {
            ReadOnlyCollection<T> dataList = GetDataList();
            return dataList == null ? 0 : dataList.Count;
        }

        /// <summary>
        /// Keeps the selection inside the list and the first visible row inside the scroll range.
        /// </summary>
        private void ClampIndices(int count)
        {
            SelectedIndex = MathHelper.Clamp(SelectedIndex, 0, Math.Max(0, count - 1));
            firstVisibleIndex = MathHelper.Clamp(firstVisibleIndex, 0, Math.Max(0, count - maximumVisibleRows));
        }

        /// <summary>
        /// Moves the selection by delta and scrolls just enough to keep it visible.
        /// </summary>
        private void MoveSelection(int delta, int count)
        {
            SelectedIndex = MathHelper.Clamp(SelectedIndex + delta, 0, Math.Max(0, count - 1));

            if (SelectedIndex < firstVisibleIndex)
            {
                firstVisibleIndex = SelectedIndex;
            }
            else if (SelectedIndex >= firstVisibleIndex + maximumVisibleRows)
            {
                firstVisibleIndex = SelectedIndex - maximumVisibleRows + 1;
            }

            UpdateListBoxes();
        }

        /// <summary>
        /// Top left of the visible row with the given index: rows start below the column headers.
        /// </summary>
        private Vector2 GetRowPosition(int row)
        {
            return listEntryStartPosition + new Vector2(0, firstRowOffset + row * rowSpacing);
        }

        #endregion

        #region GameScreen Overrides

        /// <summary>
        /// Loads the list textures and lays out the rows and buttons.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            fadeTexture = content.Load<Texture2D>("Textures\\GameScreens\\FadeScreen");
            backgroundTexture = content.Load<Texture2D>("Textures\\GameScreens\\GameScreenBkgd");
            plankTexture = content.Load<Texture2D>("Textures\\MainMenu\\MainMenuPlank03");
            buttonTexture = content.Load<Texture2D>("Textures\\Buttons\\PhoneButton");
            highlightTexture = content.Load<Texture2D>("Textures\\GameScreens\\HighlightLarge");
            scrollUpTexture = content.Load<Texture2D>("Textures\\GameScreens\\ScrollUp");
            scrollDownTexture = content.Load<Texture2D>("Textures\\GameScreens\\ScrollDown");
            goldIconTexture = content.Load<Texture2D>("Textures\\GameScreens\\GoldIcon");

            plankPosition = new Vector2((InfiniteCaveGame.DISPLAY_WIDTH - plankTexture.Width) / 2, 38);

            // The buttons always have boxes; HandleInput ignores those without a label.
            backBox.SetBounds(buttonTexture, backButtonPosition);
            selectBox.SetBounds(buttonTexture, selectButtonPosition);
            xBox.SetBounds(buttonTexture, xButtonPosition);
            yBox.SetBounds(buttonTexture, yButtonPosition);

            UpdateListBoxes();
            UpdateTriggerBoxes();
        }

        /// <summary>
        /// Handles row, button and trigger input. A tap on a row selects it (and chooses it when
        /// selectOnActionTriggered is set); pressing or hovering a row highlights it. Back goes to
        /// BackTriggered, Ok and the select button to SelectTriggered, DropUnEquip and the X button
        /// to ButtonXPressed, TakeView and the Y button to ButtonYPressed, PageLeft/PageRight and
        /// the triggers to PageScreenLeft/PageScreenRight, and the cursor keys and scroll arrows
        /// move the selection. A button acts only while it has a label, the arrows only while the
        /// list is longer than the rows shown.
        /// </summary>
        public override void HandleInput()
        {
            ReadOnlyCollection<T> dataList = GetDataList();
            int count = dataList == null ? 0 : dataList.Count;
            ClampIndices(count);

            // The first row tapped or pressed wins; a hover counts only without either.
            bool rowTriggered = false;
            bool rowTouched = false;
            for (int i = 0; i < rowBoxes.Length && !rowTouched; i++)
            {
                if (firstVisibleIndex + i >= count)
                {
                    break;
                }

                if (rowBoxes[i].IsTriggered())
                {
                    SelectedIndex = firstVisibleIndex + i;
                    rowTriggered = rowTouched = true;
                }
                else if (rowBoxes[i].IsDown())
                {
                    SelectedIndex = firstVisibleIndex + i;
                    rowTouched = true;
                }
            }
            for (int i = 0; i < rowBoxes.Length && !rowTouched; i++)
            {
                if (firstVisibleIndex + i >= count)
                {
                    break;
                }

                if (rowBoxes[i].IsHover())
                {
                    SelectedIndex = firstVisibleIndex + i;
                    rowTouched = true;
                }
            }

            T selectedEntry = count > 0 ? dataList[SelectedIndex] : default(T);

            if (InputManager.IsActionTriggered(InputManager.Action.Back) ||
                (!string.IsNullOrEmpty(backButtonText) && backBox.IsTriggered()))
            {
                BackTriggered();
            }
            else if (count > 0 &&
                ((rowTriggered && selectOnActionTriggered) ||
                (!string.IsNullOrEmpty(selectButtonText) &&
                    (selectBox.IsTriggered() || InputManager.IsActionTriggered(InputManager.Action.Ok)))))
            {
                SelectTriggered(selectedEntry);
            }
            else if (count > 0 && !string.IsNullOrEmpty(xButtonText) &&
                (xBox.IsTriggered() || InputManager.IsActionTriggered(InputManager.Action.DropUnEquip)))
            {
                ButtonXPressed(selectedEntry);
            }
            else if (count > 0 && !string.IsNullOrEmpty(yButtonText) && yButtonEnabled &&
                (yBox.IsTriggered() || InputManager.IsActionTriggered(InputManager.Action.TakeView)))
            {
                ButtonYPressed(selectedEntry);
            }
            else if (!string.IsNullOrEmpty(leftTriggerText) &&
                (leftTriggerBox.IsTriggered() || InputManager.IsActionTriggered(InputManager.Action.PageLeft)))
            {
                PageScreenLeft();
            }
            else if (!string.IsNullOrEmpty(rightTriggerText) &&
                (rightTriggerBox.IsTriggered() || InputManager.IsActionTriggered(InputManager.Action.PageRight)))
            {
                PageScreenRight();
            }
            else if ((count > maximumVisibleRows && scrollUpBox.IsTriggered()) || InputManager.IsActionTriggered(InputManager.Action.CursorUp))
            {
                MoveSelection(-1, count);
            }
            else if ((count > maximumVisibleRows && scrollDownBox.IsTriggered()) || InputManager.IsActionTriggered(InputManager.Action.CursorDown))
            {
                MoveSelection(1, count);
            }
        }

        /// <summary>
        /// Draws the headers, the visible rows, the description and the buttons. The data list is
        /// read afresh; the rows are drawn before the buttons, since DrawEntry sets the button
        /// labels for the selected row.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            ReadOnlyCollection<T> dataList = GetDataList();
            int count = dataList == null ? 0 : dataList.Count;
            ClampIndices(count);

            Rectangle display = InfiniteCaveGame.DISPLAY_RECTANGLE;
            SpriteBatch spriteBatch = ScreenManager.GetAndBeginSpriteBatchNoScale();

            // A popup darkens what is below it, once per frame.
            if (IsPopup && !ScreenManager.FadedoutTextureDrawn)
            {
                ScreenManager.FadedoutTextureDrawn = true;
                spriteBatch.Draw(fadeTexture, display, Color.White);
            }
            spriteBatch.Draw(backgroundTexture, display, Color.White);

            spriteBatch.Draw(plankTexture, plankPosition, Color.White);
            if (!string.IsNullOrEmpty(titleText))
            {
                Vector2 titlePosition = Fonts.GetCenterPositionInButton(Fonts.HeaderFont, titleText, plankPosition, plankTexture.Bounds);
                spriteBatch.DrawString(Fonts.HeaderFont, titleText, titlePosition, Fonts.TitleColor);
            }

            DrawColumnHeaders();

            if (!string.IsNullOrEmpty(errorString))
            {
                // The message takes the place of the rows, wrapped to their width.
                string message = string.Join("\n", Fonts.BreakTextIntoList(errorString, Fonts.GearInfoFont, highlightTexture.Width - 2 * highlightLeftOffset));
                spriteBatch.DrawString(Fonts.GearInfoFont, message, GetRowPosition(0) + new Vector2(0, 12), Fonts.DisplayColor);
            }
            else
            {
                for (int i = 0; i < maximumVisibleRows && firstVisibleIndex + i < count; i++)
                {
                    int index = firstVisibleIndex + i;
                    Vector2 rowPosition = GetRowPosition(i);
                    bool isSelected = index == SelectedIndex;

                    if (isSelected)
                    {
                        spriteBatch.Draw(highlightTexture, rowPosition - new Vector2(highlightLeftOffset, 0), Color.White);
                    }
                    DrawEntry(dataList[index], rowPosition, isSelected);
                }

                if (count > 0)
                {
                    DrawSelectedDescription(dataList[SelectedIndex]);
                }
            }

            if (count > maximumVisibleRows)
            {
                spriteBatch.Draw(scrollUpTexture, scrollUpPosition, Color.White);
                spriteBatch.Draw(scrollDownTexture, scrollDownPosition, Color.White);
            }

            // The buttons show only while the screen has the focus.
            if (IsActive)
            {
                DrawButton(spriteBatch, backButtonPosition, backButtonText, Color.White, 1f);
                DrawButton(spriteBatch, selectButtonPosition, selectButtonText, selectButtonColor, selectButtonScalar);
                DrawButton(spriteBatch, xButtonPosition, xButtonText, Color.White, 1f);
                DrawButton(spriteBatch, yButtonPosition, yButtonText, yButtonEnabled ? Color.White : Color.Gray, 1f);
                DrawButton(spriteBatch, leftTriggerPosition, leftTriggerText, Color.White, 1f);
                DrawButton(spriteBatch, rightTriggerPosition, rightTriggerText, Color.White, 1f);
            }

            if (drawGold)
            {
                spriteBatch.Draw(goldIconTexture, goldIconPosition, Color.White);
                spriteBatch.DrawString(Fonts.ButtonNamesFont, Fonts.GetGoldString(Session.Party.PartyGold), goldPosition, Color.White);
            }

            spriteBatch.End();
        }

        /// <summary>
        /// Draws a button with its label; a button without a label is not drawn.
        /// </summary>
        private void DrawButton(SpriteBatch spriteBatch, Vector2 position, string text, Color color, float scale)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            spriteBatch.Draw(buttonTexture, position, Color.White);
            Fonts.DrawCenteredText(spriteBatch, Fonts.ButtonNamesFont, text, position, buttonTexture.Bounds, color, scale);
        }

        #endregion
    }
}
