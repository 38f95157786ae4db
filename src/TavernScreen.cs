/*
 * Shows a popup tavern menu over the shop background with four rows: view the leaderboard, toggle
 * it, change the leaderboard name, and leave. It also shows Back and Select buttons and the
 * party's gold. The constructor creates and registers one input box per row plus the two buttons,
 * and LoadContent loads textures and gives those boxes their bounds. HandleInput turns presses,
 * hovers and menu actions into the shared currentCursor and runs the chosen row. Draw renders the
 * rows with currentCursor highlighted, then the tavern's name, shopkeeper and welcome text.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    class TavernScreen : GameScreen
    {
        /// <summary>
        /// Source of the name, shopkeeper texture and welcome message drawn each frame. It is never
        /// null after construction.
        /// </summary>
        private Tavern tavern;

        /// <summary>
        /// The graphic for the shop screen
        /// </summary>
        private Texture2D shopDrawScreen;

        /// <summary>
        /// The texture for buttons
        /// </summary>
        private Texture2D buttonTexture;

        /// <summary>
        /// The texture for highlighting an item
        /// </summary>
        private Texture2D highlightItem;

        /// <summary>
        /// The selection texture
        /// </summary>
        private Texture2D selectionArrow;

        
        /// <summary>
        /// The conversation texture
        /// </summary>
        private Texture2D conversationStrip;

        /// <summary>
        /// The plank texture
        /// </summary>
        private Texture2D plankTexture;

        /// <summary>
        /// Full screen texture
        /// </summary>
        private Texture2D fadeTexture;

        /// <summary>
        /// gold icon texture
        /// </summary>
        private Texture2D goldIcon;

        /// <summary>
        /// Input boxes for the selection strings
        /// </summary>
        private InputBox selectBox;
        private InputBox backBox;
        /// <summary>
        /// One box per menu row, indexed the same way as titles and currentCursor.
        /// </summary>
        private InputBox[] selectionBoxes;

        /// <summary>
        /// positions for drawing text
        /// </summary>
        private readonly Vector2 shopKeeperPosition = new Vector2(193f, 247f);
        private readonly Vector2 welcomeMessagePosition = new Vector2(313f, 292f);
        /// <summary>
        /// Set in LoadContent so the tavern name and the plank are centered horizontally on the
        /// display.
        /// </summary>
        Vector2 shopNamePosition;
        Vector2 plankPosition;
        private readonly Vector2 textPosition = new Vector2(354f, 133f);
        private readonly Vector2 backButtonPosition = new Vector2(50f, 437f);
        private readonly Vector2 selectButtonPosition = new Vector2(669f, 437f);
        Vector2 titleBarMidPosition;
        Vector2 placeTextMid;
        private readonly Vector2 conversationStripPosition = new Vector2(140f, 270f);
        private readonly Vector2 partyGoldPosition = new Vector2(378f, 442f);
        private readonly Vector2 goldIconPosition = new Vector2(306f, 432f);

        /// <summary>
        /// offsets for drawing highlighted item
        /// </summary>
        private readonly Vector2 highlightItemOffset = new Vector2(267, 13);
        private readonly Vector2 selectionArrowOffset = new Vector2(67, 16);

        /// <summary>
        /// Copy of the display rectangle; the fade and background textures are stretched over it.
        /// </summary>
        Rectangle screenRect;

        /// <summary>
        /// Selected row, 0 to 3. Touched or hovered rows set it directly, and the Up/Down handling
        /// in HandleInput clamps it to that range.
        /// </summary>
        private int currentCursor;

        const int interval = 34; //pixels between text indicies

        /// <summary>
        /// Label for row 1, worded as the action a press would take given the current leaderboard
        /// state.
        /// </summary>
        private static string leaderboardEnabledString() {
            if (InfiniteCaveGame.LeaderboardEnabled)
            {
                return "Turn Leaderboard Off";
            }
            else {
                return "Turn Leaderboard On";
            }
        }

        private static string[] generateTitles()
        {
            return new string[] { "Leaderboard", leaderboardEnabledString(), "Change Leaderboard Name", "Leave" };
        }

        /// <summary>
        /// Built once at construction. Row 1's wording would go stale after a toggle, so
        /// HandleInput rebuilds the array.
        /// </summary>
        private string[] titles = generateTitles();

        //constructor takes in the tavern from which the screen is created
        public TavernScreen(Tavern tavern)
        {
            if (tavern == null)
            {
                throw new ArgumentNullException("store");
            }
            IsPopup = true;
            this.tavern = tavern;
            // Fonts must already be loaded here, because the tavern name and the Select label are
            // measured at construction.
            titleBarMidPosition = new Vector2(-Fonts.HeaderFont.MeasureString(tavern.Name).X / 2, 0);
            placeTextMid = Fonts.ButtonNamesFont.MeasureString("Select");

            //set up the input boxes
            selectBox = new InputBox();
            backBox = new InputBox();
            // Four boxes, matching the four titles.
            selectionBoxes = new InputBox[4];
            for (int i = 0; i < selectionBoxes.Length; i++)
            {
                selectionBoxes[i] = new InputBox();
            }
            //add the input boxes to the screen
            AddInputBox(backBox);
            AddInputBox(selectBox);
            foreach (InputBox box in selectionBoxes)
            {
                AddInputBox(box);
            }
        }

        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            shopDrawScreen = content.Load<Texture2D>("Textures\\GameScreens\\GameScreenBkgd");
            buttonTexture = content.Load<Texture2D>("Textures\\Buttons\\PhoneButton");
            highlightItem = content.Load<Texture2D>("Textures\\GameScreens\\HighlightLarge");
            selectionArrow = content.Load<Texture2D>("Textures\\GameScreens\\SelectionArrow");
            fadeTexture = content.Load<Texture2D>("Textures\\GameScreens\\FadeScreen");
            conversationStrip = content.Load<Texture2D>("Textures\\GameScreens\\ConversationStrip");
            goldIcon = content.Load<Texture2D>("Textures\\GameScreens\\GoldIcon");
            plankTexture = content.Load<Texture2D>("Textures\\MainMenu\\MainMenuPlank03");
            Rectangle displayRect = InfiniteCaveGame.DISPLAY_RECTANGLE;
            screenRect = new Rectangle(displayRect.X, displayRect.Y, displayRect.Width, displayRect.Height);
            // Both operands are ints, so an odd difference rounds down: a display width of 800 and
            // a plank width of 401 give x = 199.
            plankPosition = new Vector2((displayRect.Width - plankTexture.Width) / 2, 38f);
            shopNamePosition = new Vector2((displayRect.Width - Fonts.HeaderFont.MeasureString(tavern.Name).X) / 2, 53f);
            
            // Setup the input boxes
            Vector2 position;
            position = backButtonPosition;
            backBox.SetBounds(buttonTexture, position);
            position = selectButtonPosition;
            selectBox.SetBounds(buttonTexture, position);
            position = textPosition;
            // Rows start at textPosition and step down by interval. This is the same layout
            // DrawMainMenu uses, so each box covers the text drawn for its row.
            selectionBoxes[0].SetBounds(Fonts.GearInfoFont, "Leaderboard", position);
            position.Y += interval;
            selectionBoxes[1].SetBounds(Fonts.GearInfoFont, "Turn Leaderboard Off", position);
            position.Y += interval;
            selectionBoxes[2].SetBounds(Fonts.GearInfoFont, "Change Leaderboard Name", position);
            position.Y += interval;
            selectionBoxes[3].SetBounds(Fonts.GearInfoFont, "Leave", position);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // The ad is hidden again on every update of this screen.
            InfiniteCaveGame.HideAd();
        }

        public override void HandleInput()
        {
            // triggered marks that some row has claimed the cursor this frame. okAction marks a
            // completed press on a row, which runs that row's action below without needing Select.
            bool triggered = false;
            bool okAction = false;

            //check for the input being triggered or being down
            for (int i = 0; i < selectionBoxes.Length; i++)
            {
                InputBox box = selectionBoxes[i];
                // The first row that is pressed or held wins. Once triggered is set, later rows
                // are ignored even if they were also triggered.
                if (!triggered && box.IsTriggered())
                {
                    okAction = true;
                    triggered = true;
                    currentCursor = i;
                }
                else if (!triggered && box.IsDown())
                {
                    triggered = true;
                    currentCursor = i;
                }
            }

            //check for a hover
            if (!triggered)
            {
                // Hover only moves the cursor when no row is pressed or held, so a press outranks
                // a hover.
                for (int i = 0; i < selectionBoxes.Length; i++)
                {
                    InputBox box = selectionBoxes[i];
                    if (!triggered && box.IsHover())
                    {
                        triggered = true;
                        currentCursor = i;
                    }
                }
            }
            // Back is checked first, so a frame with both Back and Ok leaves the screen without
            // running a row.
            if (backBox.IsTriggered() || InputManager.IsActionTriggered(InputManager.Action.Back))
            {
                this.ExitScreen();
            }
            else if (okAction || selectBox.IsTriggered() || InputManager.IsActionTriggered(InputManager.Action.Ok))
            {
                //take the given action
                if (currentCursor == 0)
                {
                    //view leaderboard
                    ScreenManager.AddScreen(new LeaderboardScreen());
                }
                else if (currentCursor == 1)
                {
                    //toggle the leaderboard
                    InfiniteCaveGame.ToggleLeaderboard();
                    // Rebuild the titles so row 1 shows the wording for the new leaderboard state.
                    titles = generateTitles();
                }
                else if (currentCursor == 2)
                {
                    //change the name
                    InfiniteCaveGame.ChangeLeaderboardName();
                }
                else if (currentCursor == 3)
                {
                    //leave
                    ExitScreen();
                }
            }
            else if (InputManager.IsActionTriggered(InputManager.Action.MoveCharacterUp))
            {
                // Clamped rather than wrapped: Up at row 0 stays at 0, and Down at row 3 stays at
                // 3.
                currentCursor--;
                if (currentCursor < 0)
                {
                    currentCursor = 0;
                }
            }
            else if (InputManager.IsActionTriggered(InputManager.Action.MoveCharacterDown))
            {
                currentCursor++;
                if (currentCursor > 3)
                {
                    currentCursor = 3;
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Drawing is issued in this order: menu rows first, then the buttons when active, then
            // the plank, tavern name, conversation strip, shopkeeper and welcome text.
            SpriteBatch spriteBatch = Session.ScreenManager.GetAndBeginSpriteBatchNoScale(SpriteSortMode.Deferred);
            // Draw the main menu
            DrawMainMenu();

            if (IsActive)
            {
                DrawButtons();
            }
            spriteBatch.Draw(plankTexture, plankPosition, Color.White);
            spriteBatch.DrawString(Fonts.HeaderFont, tavern.Name, shopNamePosition, Fonts.TitleColor);
            spriteBatch.Draw(conversationStrip, conversationStripPosition, Color.White);
            spriteBatch.Draw(tavern.ShopkeeperTexture, shopKeeperPosition, Color.White);
            // The greeting puts the current leaderboard name before the tavern's own welcome
            // message.
            spriteBatch.DrawString(Fonts.DescriptionFont, Fonts.BreakTextIntoLines("Welcome " + InfiniteCaveGame.LeaderboardName + "! " + tavern.WelcomeMessage, 37, 3), welcomeMessagePosition, Fonts.DescriptionColor);
            spriteBatch.End();
        }

        /// <summary>
        /// Draws the main menu buttons and text
        /// </summary>
        private void DrawMainMenu()
        {
            SpriteBatch batch = ScreenManager.SpriteBatch;
            Vector2 arrowPosition = Vector2.Zero;
            Vector2 highlightPosition = Vector2.Zero;
            Vector2 position = textPosition;
            
            // The fade texture goes first, then the background over it; both are stretched to
            // screenRect.
            batch.Draw(fadeTexture, screenRect, Color.White);
            batch.Draw(shopDrawScreen, screenRect, Color.White);

            //draw the selections
            for (int i =0; i < titles.Length; i++)
            {
                if (currentCursor == i)
                {
                    // The arrow and highlight sit up and to the left of the row text by fixed
                    // offsets. Row 1's text at (354, 167) puts the arrow at (287, 151) and the
                    // highlight at (87, 154).
                    arrowPosition.X = position.X - selectionArrowOffset.X;
                    arrowPosition.Y = position.Y - selectionArrowOffset.Y;
                    highlightPosition.X = position.X - highlightItemOffset.X;
                    highlightPosition.Y = position.Y - highlightItemOffset.Y;
                    batch.Draw(highlightItem, highlightPosition, Color.White);
                    batch.Draw(selectionArrow, arrowPosition, Color.White);
                    batch.DrawString(Fonts.GearInfoFont, titles[i], position, Fonts.HighlightColor);
                }
                else {
                    batch.DrawString(Fonts.GearInfoFont, titles[i], position, Fonts.DisplayColor);
                }
                // Same step as the box bounds in LoadContent, which keeps the drawn rows over
                // their hit areas.
                position.Y += interval;
            }
        }

        /// <summary>
        /// Draws the buttons in the screen (back, select, etc...).
        /// </summary>
        private void DrawButtons()
        {
            if (!IsActive)
            {
                return;
            }
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            //draw back button
            spriteBatch.Draw(buttonTexture, backButtonPosition, Color.White);
            // Each label is centered within the button texture's bounds at that button's position.
            Fonts.DrawCenteredText(spriteBatch, Fonts.ButtonNamesFont, "Back", backButtonPosition, buttonTexture.Bounds);
            
            //select button
            spriteBatch.Draw(buttonTexture, selectButtonPosition, Color.White);
            Fonts.DrawCenteredText(spriteBatch, Fonts.ButtonNamesFont, "Select", selectButtonPosition, buttonTexture.Bounds);
            
            //party gold
            spriteBatch.DrawString(Fonts.ButtonNamesFont, Fonts.GetGoldString(Session.Party.PartyGold), partyGoldPosition, Color.White);
            spriteBatch.Draw(goldIcon, goldIconPosition ,Color.White);
        }
    }
}
