using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Inn where the party rests for gold to restore health and magic. Resting costs
    /// Inn.ChargePerPlayer for each member of the party; without the gold the innkeeper refuses.
    /// Laid out like the tavern: two rows (Rest, Leave) and the innkeeper's words below them.
    /// </summary>
    class InnScreen : GameScreen
    {
        #region Fields

        private Inn inn;

        private Texture2D backgroundTexture;
        private Texture2D fadeTexture;
        private Texture2D plankTexture;
        private Texture2D buttonTexture;
        private Texture2D highlightTexture;
        private Texture2D selectionArrowTexture;
        private Texture2D conversationStripTexture;
        private Texture2D goldIconTexture;

        /// <summary>
        /// Touch boxes: the two buttons and one per row.
        /// </summary>
        private InputBox backBox;
        private InputBox selectBox;
        private InputBox[] rowBoxes;

        /// <summary>
        /// The row under the cursor: 0 rest, 1 leave.
        /// </summary>
        private int currentCursor;

        /// <summary>
        /// What the innkeeper says; it changes after resting or a refusal.
        /// </summary>
        private string message;

        private Vector2 plankPosition;
        private readonly Vector2 textPosition = new Vector2(354f, 133f);
        private readonly Vector2 backButtonPosition = new Vector2(50f, 437f);
        private readonly Vector2 selectButtonPosition = new Vector2(669f, 437f);
        private readonly Vector2 conversationStripPosition = new Vector2(140f, 270f);
        private readonly Vector2 messagePosition = new Vector2(160f, 292f);
        private readonly Vector2 partyGoldPosition = new Vector2(378f, 442f);
        private readonly Vector2 goldIconPosition = new Vector2(306f, 432f);
        private readonly Vector2 highlightOffset = new Vector2(267, 13);
        private readonly Vector2 selectionArrowOffset = new Vector2(67, 16);

        /// <summary>
        /// Pixels between rows.
        /// </summary>
        private const int interval = 34;

        private const string titleText = "Inn";
        private const string leaveText = "Leave";

        #endregion

        #region Properties

        /// <summary>
        /// The gold a rest costs for the whole party.
        /// </summary>
        public int RestCost
        {
            get { return inn.ChargePerPlayer * Session.Party.Players.Count; }
        }

        /// <summary>
        /// The innkeeper's current words.
        /// </summary>
        public string Message
        {
            get { return message; }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Creates the screen for an inn.
        /// </summary>
        public InnScreen(Inn inn)
        {
            if (inn == null)
            {
                throw new ArgumentNullException("inn");
            }

            this.inn = inn;
            IsPopup = true;

            backBox = new InputBox();
            selectBox = new InputBox();
            rowBoxes = new InputBox[] { new InputBox(), new InputBox() };
            AddInputBox(backBox);
            AddInputBox(selectBox);
            foreach (InputBox box in rowBoxes)
            {
                AddInputBox(box);
            }

            message = "Rest here and your party wakes with full health and magic. It is " +
                inn.ChargePerPlayer + " gold for each of you.";
        }

        #endregion

        #region Resting

        /// <summary>
        /// Rests the party: pays the cost and restores every player's health and magic. Returns
        /// false, changing nothing, when the party lacks the gold.
        /// </summary>
        public bool Rest()
        {
            Party party = Session.Party;
            int cost = RestCost;
            if (party.PartyGold < cost)
            {
                message = "You need " + cost + " gold to rest here.";
                return false;
            }

            party.PartyGold -= cost;

            // Fallen players get up as well; the stats are then recalculated without their death,
            // and the live values filled to the new maxima.
            RestorePlayers(party);
            for (int i = 0; i < party.Players.Count; i++)
            {
                party.Players[i].IsDeadOrDying = false;
                party.Combatants[i].IsDeadOrDying = false;
            }
            Session.RecalculateStats();
            RestorePlayers(party);

            AudioManager.PlayCue("Money");
            message = "Your party wakes rested and ready.";
            return true;
        }

        /// <summary>
        /// Sets each player's CHP to MHP and CMP to MMP.
        /// </summary>
        private static void RestorePlayers(Party party)
        {
            foreach (Player player in party.Players)
            {
                player.CurrentStatus["CHP"] = player.CurrentStatus["MHP"];
                player.CurrentStatus["CMP"] = player.CurrentStatus["MMP"];
            }
        }

        /// <summary>
        /// The label of a row; the rest row names its cost.
        /// </summary>
        private string GetRowText(int row)
        {
            return row == 0 ? "Rest (" + Fonts.GetGoldString(RestCost) + " gold)" : leaveText;
        }

        #endregion

        #region GameScreen Overrides

        /// <summary>
        /// Loads the inn textures.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            backgroundTexture = content.Load<Texture2D>("Textures\\GameScreens\\GameScreenBkgd");
            fadeTexture = content.Load<Texture2D>("Textures\\GameScreens\\FadeScreen");
            plankTexture = content.Load<Texture2D>("Textures\\MainMenu\\MainMenuPlank03");
            buttonTexture = content.Load<Texture2D>("Textures\\Buttons\\PhoneButton");
            highlightTexture = content.Load<Texture2D>("Textures\\GameScreens\\HighlightLarge");
            selectionArrowTexture = content.Load<Texture2D>("Textures\\GameScreens\\SelectionArrow");
            conversationStripTexture = content.Load<Texture2D>("Textures\\GameScreens\\ConversationStrip");
            goldIconTexture = content.Load<Texture2D>("Textures\\GameScreens\\GoldIcon");

            plankPosition = new Vector2((InfiniteCaveGame.DISPLAY_WIDTH - plankTexture.Width) / 2, 38f);

            backBox.SetBounds(buttonTexture, backButtonPosition);
            selectBox.SetBounds(buttonTexture, selectButtonPosition);

            // Each row's box sits over its drawn text.
            Vector2 position = textPosition;
            for (int i = 0; i < rowBoxes.Length; i++)
            {
                rowBoxes[i].SetBounds(Fonts.GearInfoFont, GetRowText(i), position);
                position.Y += interval;
            }
        }

        /// <summary>
        /// Rests the party or leaves the inn.
        /// </summary>
        public override void HandleInput()
        {
            // A tap on a row chooses it; pressing or hovering only moves the cursor.
            bool rowChosen = false;
            bool rowTouched = false;
            for (int i = 0; i < rowBoxes.Length && !rowTouched; i++)
            {
                if (rowBoxes[i].IsTriggered())
                {
                    currentCursor = i;
                    rowChosen = rowTouched = true;
                }
                else if (rowBoxes[i].IsDown() || rowBoxes[i].IsHover())
                {
                    currentCursor = i;
                    rowTouched = true;
                }
            }

            if (backBox.IsTriggered() || InputManager.IsActionTriggered(InputManager.Action.Back))
            {
                ExitScreen();
            }
            else if (rowChosen || selectBox.IsTriggered() || InputManager.IsActionTriggered(InputManager.Action.Ok))
            {
                if (currentCursor == 0)
                {
                    Rest();
                }
                else
                {
                    ExitScreen();
                }
            }
            else if (InputManager.IsActionTriggered(InputManager.Action.CursorUp))
            {
                currentCursor = Math.Max(0, currentCursor - 1);
            }
            else if (InputManager.IsActionTriggered(InputManager.Action.CursorDown))
            {
                currentCursor = Math.Min(rowBoxes.Length - 1, currentCursor + 1);
            }
        }

        /// <summary>
        /// Draws the inn, its charge and buttons.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.BeginPage(fadeTexture, backgroundTexture);

            // The rows, the one under the cursor highlighted.
            Vector2 position = textPosition;
            for (int i = 0; i < rowBoxes.Length; i++)
            {
                if (currentCursor == i)
                {
                    spriteBatch.Draw(highlightTexture, position - highlightOffset, Color.White);
                    spriteBatch.Draw(selectionArrowTexture, position - selectionArrowOffset, Color.White);
                    spriteBatch.DrawString(Fonts.GearInfoFont, GetRowText(i), position, Fonts.HighlightColor);
                }
                else
                {
                    spriteBatch.DrawString(Fonts.GearInfoFont, GetRowText(i), position, Fonts.DisplayColor);
                }
                position.Y += interval;
            }

            // The title on its plank and the innkeeper's words on the strip.
            spriteBatch.Draw(plankTexture, plankPosition, Color.White);
            Vector2 titlePosition = Fonts.GetCenterPositionInButton(Fonts.HeaderFont, titleText, plankPosition, plankTexture.Bounds);
            spriteBatch.DrawString(Fonts.HeaderFont, titleText, titlePosition, Fonts.TitleColor);
            spriteBatch.Draw(conversationStripTexture, conversationStripPosition, Color.White);
            Vector2 linePosition = messagePosition;
            foreach (string line in Fonts.BreakTextIntoList(message, Fonts.DescriptionFont, conversationStripTexture.Width - 40))
            {
                spriteBatch.DrawString(Fonts.DescriptionFont, line, linePosition, Fonts.DescriptionColor);
                linePosition.Y += Fonts.DescriptionFont.LineSpacing;
            }

            // The buttons show only while the inn has the focus.
            if (IsActive)
            {
                spriteBatch.Draw(buttonTexture, backButtonPosition, Color.White);
                Fonts.DrawCenteredText(spriteBatch, Fonts.ButtonNamesFont, "Back", backButtonPosition, buttonTexture.Bounds);
                spriteBatch.Draw(buttonTexture, selectButtonPosition, Color.White);
                Fonts.DrawCenteredText(spriteBatch, Fonts.ButtonNamesFont, "Select", selectButtonPosition, buttonTexture.Bounds);
            }

            spriteBatch.Draw(goldIconTexture, goldIconPosition, Color.White);
            spriteBatch.DrawString(Fonts.ButtonNamesFont, Fonts.GetGoldString(Session.Party.PartyGold), partyGoldPosition, Color.White);

            spriteBatch.End();
        }

        #endregion
    }
}
