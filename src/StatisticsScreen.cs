/*
 * Shows one party member's statistics as a popup in three columns, optionally with a signed
 * difference drawn beside each value. The constructors choose between plain browsing and a preview
 * (delta) mode built from a piece of equipment, a level to gain, or a combat view. In preview mode
 * CalculateDeltas takes the 36-slot stat array from Current twice and stores the slot-by-slot
 * difference in deltas. The first reading is the base stats. The second comes after a temporary
 * equip or level-up, or from the combat calculator. DrawPlayerDetails then moves a shared text
 * cursor down each column and hands each row's label and delta to DrawStat. HandleInput either
 * opens other screens or cycles the shown party member.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    internal class StatisticsScreen : GameScreen
    {
        /// <summary>
        /// The character whose stats are shown; it is replaced when the user cycles through the
        /// party, and DrawPlayerDetails draws no details while it is null.
        /// </summary>
        private Player player;

        private Texture2D backgroundTexture;
        private Texture2D buttonTexture;
        private Texture2D plankTexture;
        private Texture2D fadeTexture;
        private Texture2D goldIcon;
        private Texture2D scoreBoardTexture;
        private Texture2D upArrowTexture;
        private Texture2D downArrowTexture;
        private Texture2D characterPortrait;

        private Rectangle screenRectangle;

        /// <summary>
        /// Top-left start of each stat column; DrawPlayerDetails moves currentTextPosition down
        /// from these one row at a time, with the first column starting at Y 180 instead of 120.
        /// </summary>
        private readonly Vector2 firstColumnTextPosition = new Vector2(133, 180);
        private readonly Vector2 secondColumnTextPosition = new Vector2(333, 120);
        private readonly Vector2 thirdColumnTextPosition = new Vector2(533, 120);

        private readonly Vector2 scoreBoardPosition = new Vector2(773, 236);
        private readonly Vector2 shieldPosition = new Vector2(749, 157);

        private readonly Vector2 idlePortraitPosition = new Vector2(219, 148);
        private readonly Vector2 dropButtonPosition = new Vector2(556, 437);
        private readonly Vector2 statisticsBorderPosition = new Vector2(120, 98);
        private readonly Vector2 characterNamePosition = new Vector2(220, 120);
        private readonly Vector2 classNamePosition = new Vector2(220, 310);
        private readonly Vector2 goldIconPosition = new Vector2(306, 432);
        private readonly Vector2 weaponPosition = new Vector2(527, 147);
        private readonly Vector2 armorPosition = new Vector2(527, 190);
        private readonly Vector2 weaponTextPosition = new Vector2(527, 190);

        private readonly Vector2 leftTriggerPosition = new Vector2(127, 45);
        private readonly Vector2 rightTriggerPosition = new Vector2(563, 45);
        private readonly Vector2 iconPosition = new Vector2(67, 133);
        private readonly Vector2 selectButtonPosition = new Vector2(669, 437);
        private readonly Vector2 backButtonPosition = new Vector2(50, 437);
        private readonly Vector2 goldPosition = new Vector2(378, 442);

        private readonly Vector2 upArrowPosition = new Vector2(723, 133);
        private readonly Vector2 downArrowPosition = new Vector2(723, 300);

        /// <summary>
        /// Both are computed in LoadContent from the display width so the title text and the plank
        /// sit horizontally centred.
        /// </summary>
        Vector2 statisticsNamePosition;
        Vector2 plankPosition;

        /// <summary>
        /// Vertical spacing in pixels between rows; it is also used for blank rows and, times 1.5,
        /// as the gap between the two numbers in DrawPlayerCount.
        /// </summary>
        private const int intervalBetweenEachInfo = 20;

        /// <summary>
        /// Index of player in Session.Party.Players, used for wrap-around cycling and to pick the
        /// combatant or player for the Skills and Effects screens; IndexOf yields -1 when the
        /// player is not in the party.
        /// </summary>
        private int playerIndex;

        /// <summary>
        /// Clickable regions, registered with the screen in the constructor and given bounds in
        /// LoadContent; HandleInput polls each alongside the matching keyboard or pad action.
        /// </summary>
        InputBox selectBox;
        InputBox backBox;
        InputBox dropBox;
        InputBox rightTriggerBox;
        InputBox leftTriggerBox;
        InputBox upArrowBox;
        InputBox downArrowBox;

        /// <summary>
        /// Drawing cursor shared between DrawPlayerDetails and DrawStat; DrawStat draws at whatever
        /// position this holds when it is called.
        /// </summary>
        Vector2 currentTextPosition;

        /// <summary>
        /// Per-slot differences in the same 36-slot layout as Current; they stay all zero unless a
        /// preview constructor fills them, and a zero slot draws no difference.
        /// </summary>
        int[] deltas;
        /// <summary>
        /// True for preview screens; it hides the Equipment, Potions, Skills and gold widgets and,
        /// outside combat, leaves Back as the only input handled.
        /// </summary>
        bool delta;
        Equipment deltaEquipment;
        LevelDescription deltaLevel;
        /// <summary>
        /// Builds a 36-slot snapshot of the stats a preview can change, reading from the combat
        /// engine's calculator when inCombat is set and from the party's otherwise. Slot 1 is max
        /// health and slot 2 is max magic or max energy, matching the row DrawPlayerDetails
        /// chooses. Slots 7–35 follow the calculator rows in drawing order. Slots 0, 3 and 4–6 stay
        /// zero here; CalculateDeltas and the level constructor use 0 and 4–6 as markers.
        /// </summary>
        int[] Current(bool inCombat)
        {
            int[] result = new int[36];
            StatCalculator sc = inCombat ? CombatEngine.StatCalculator : Session.Party.partyCalculator;

            result[1] = player.CurrentStatus["MHP"];
            if (player.CharacterClass.MagicUser)
            {
                result[2] = player.CurrentStatus["MMP"];
            }
            else
            {
                result[2] = player.CurrentStatus["MEN"];
            }

            result[7] = sc[player, "[WPP]"];
            result[8] = sc[player, "[ARP]"];
            result[9] = sc[player, "[ARM]"];
            result[10] = sc[player, "[STR]"];
            result[11] = sc[player, "[STA]"];
            result[12] = sc[player, "[SPD]"];
            result[13] = sc[player, "[DEX]"];
            result[14] = sc[player, "[LCK]"];
            result[15] = sc[player, "[INT]"];
            result[16] = sc[player, "[SPR]"];
            result[17] = sc[player, "{DAM}"];
            result[18] = sc[player, "{PHY}"];
            result[19] = sc[player, "{MAG}"];
            result[20] = sc[player, "{SLS}"];
            result[21] = sc[player, "{PRC}"];
            result[22] = sc[player, "{BLN}"];
            result[23] = sc[player, "[HPR]"];
            result[24] = sc[player, "[MPR]"];
            result[25] = sc[player, "[ACC]"];
            result[26] = sc[player, "[EVA]"];
            result[27] = sc[player, "[CRC]"];
            result[28] = sc[player, "[CRD]"];
            result[29] = sc[player, "[IMM]"];
            result[30] = sc[player, "{FIR}"];
            result[31] = sc[player, "{WAT}"];
            result[32] = sc[player, "{ERT}"];
            result[33] = sc[player, "{AIR}"];
            result[34] = sc[player, "{LGH}"];
            result[35] = sc[player, "{DRK}"];

            return result;
        }
        /// <summary>
        /// Fills deltas with "after minus before" for the current preview source. The first
        /// snapshot is always the base party stats. The second depends on the source: a trial
        /// equip, a trial level-up, the combat calculator, or (with nothing to preview and no
        /// combat) the same base stats again, which gives all zeros. Trial changes are undone and
        /// stats recalculated before returning, so the player ends with the gear and levels they
        /// started with.
        /// </summary>
        void CalculateDeltas()
        {
            int[] old = Current(false);
            int[] curr;

            // Current health, magic and energy are saved here because the trial changes and
            // recalculations below can alter them; they are written back after every branch so a
            // preview never changes these values.
            int[] savedStatus = new int[]
            {
                player.CurrentStatus["CHP"],
                player.CurrentStatus["CMP"],
                player.CurrentStatus["CEN"]
            };

            if (deltaEquipment != null)
            {
                Equipment unequippedEquipment;
                // Trial equip for the preview only. Whatever this displaces comes back in
                // unequippedEquipment, and the branch below restores it, so the gear the player is
                // wearing after this method matches what was worn before.
                player.Equip(deltaEquipment, out unequippedEquipment);
                Session.RecalculateStats();

                curr = Current(false);

                if (unequippedEquipment != null)
                {
                    player.Equip(unequippedEquipment);
                }
                else
                {
                    player.Unequip(deltaEquipment);
                }

                Session.RecalculateStats();
            }
            else if (deltaLevel != null)
            {
                // Trial level-up: AddLevel hands back the skill it granted so RevertLevel can
                // remove exactly that skill, and the stats are recalculated on both sides so curr
                // holds the levelled values and the session returns to the unlevelled ones.
                LevelGenerator.AddLevel(deltaLevel, player, out Skill skill);
                Session.RecalculateStats();

                curr = Current(false);

                LevelGenerator.RevertLevel(deltaLevel, player, skill);
                Session.RecalculateStats();

                // Marks which of the class's first three skill sets the level belongs to. The old
                // snapshot holds 0 there, so that row shows "+1". Example: if deltaLevel.SkillSet
                // is SkillSets[1], curr[5] becomes 1, deltas[5] is +1, and "+1" appears beside the
                // second skill-set row.
                for (int i = 0; i < 3; i++)
                {
                    if (player.CharacterClass.SkillSets[i] == deltaLevel.SkillSet)
                    {
                        curr[4 + i] = 1;
                        break;
                    }
                }
            }
            else if (CombatEngine.IsActive)
            {
                curr = Current(true);
            }
            else
            {
                curr = Current(false);
            }

            player.CurrentStatus["CHP"] = savedStatus[0];
            player.CurrentStatus["CMP"] = savedStatus[1];
            player.CurrentStatus["CEN"] = savedStatus[2];

            // Each slot is a plain subtraction. Example: Strength 12 before and 15 after gives
            // deltas[10] = 3, drawn as a blue "+3"; Speed 10 before and 8 after gives -2, drawn as
            // a red "-2".
            deltas = new int[old.Length];

            for (int i = 0; i < old.Length; i++)
            {
                deltas[i] = curr[i] - old[i];
            }
        }

        /// <summary>
        /// Defaults to the first party member, so the party must hold at least one player.
        /// </summary>
        public StatisticsScreen() :
            this(Session.Party.Players[0])
        {

        }

        /// <summary>
        /// Base setup shared by every other constructor: registers the seven input boxes, starts
        /// with an all-zero deltas array and non-preview mode, and records the player's party index
        /// for cycling.
        /// </summary>
        public StatisticsScreen(Player player)
        {
            // Marked as a popup so the screen manager treats it as an overlay on the screen
            // beneath it.
            IsPopup = true;

            this.player = player;

            characterPortrait = player.ActivePortraitTexture;

            selectBox = new InputBox();
            backBox = new InputBox();
            dropBox = new InputBox();
            rightTriggerBox = new InputBox();
            leftTriggerBox = new InputBox();
            upArrowBox = new InputBox();
            downArrowBox = new InputBox();

            AddInputBox(selectBox);
            AddInputBox(backBox);
            AddInputBox(dropBox);
            AddInputBox(rightTriggerBox);
            AddInputBox(leftTriggerBox);
            AddInputBox(upArrowBox);
            AddInputBox(downArrowBox);

            // 36 slots to match the array Current returns; CalculateDeltas later replaces this
            // array with one of the same length.
            deltas = new int[36];
            delta = false;

            playerIndex = Session.Party.Players.IndexOf(player);
        }

        /// <summary>
        /// Equipment preview: the chained constructor sets player first, because CalculateDeltas
        /// equips and unequips on that player.
        /// </summary>
        public StatisticsScreen(Player player, Equipment deltaEquipment) : this(player)
        {
            this.deltaEquipment = deltaEquipment;

            CalculateDeltas();

            // Set after CalculateDeltas, so the preview mode only takes effect once the
            // differences exist.
            delta = true;
        }

        public StatisticsScreen(Player player, LevelDescription deltaLevel) : this(player)
        {
            this.deltaLevel = deltaLevel;
            CalculateDeltas();
            // Written after CalculateDeltas because that method replaces the whole deltas array;
            // this makes the Level row show "+1".
            deltas[0] = 1;
            delta = true;
        }
        
        /// <summary>
        /// Combat view. combatant.Character is cast with "as", so a non-Player character gives null to
        /// the chained constructor, which then reads player.ActivePortraitTexture.
        /// </summary>
        public StatisticsScreen(Combatant combatant) : this(combatant.Character as Player)
        {
            // With no equipment or level set, this takes the combat branch of CalculateDeltas when
            // CombatEngine.IsActive is true, and that branch is taken again each time the user
            // cycles to another player in combat.
            CalculateDeltas();
            delta = true;
        }

        /// <summary>
        /// Loads the textures and lays out centred elements from the display rectangle. Each input
        /// box is bounded from the same texture and position that DrawButtons uses, so click areas
        /// line up with the drawn buttons.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            Rectangle displayArea = InfiniteCaveGame.DISPLAY_RECTANGLE;

            backgroundTexture = content.Load<Texture2D>("Textures\\GameScreens\\GameScreenBkgd");
            plankTexture = content.Load<Texture2D>("Textures\\MainMenu\\MainMenuPlank03");
            scoreBoardTexture = content.Load<Texture2D>("Textures\\GameScreens\\CountShieldWithArrow");
            buttonTexture = content.Load<Texture2D>("Textures\\Buttons\\PhoneButton");
            goldIcon = content.Load<Texture2D>("Textures\\GameScreens\\GoldIcon");
            fadeTexture = content.Load<Texture2D>("Textures\\GameScreens\\FadeScreen");
            upArrowTexture = content.Load<Texture2D>("Textures\\GameScreens\\ScrollUp");
            downArrowTexture = content.Load<Texture2D>("Textures\\GameScreens\\ScrollDown");

            screenRectangle = new Rectangle(
                displayArea.X,
                displayArea.Y,
                displayArea.Width,
                displayArea.Height
            );

            // Centres the title horizontally: with a 800-wide display and a 120-pixel-wide string,
            // X is (800 − 120) / 2 = 340.
            statisticsNamePosition.X = (displayArea.Width - Fonts.HeaderFont.MeasureString("Statistics").X) / 2;
            statisticsNamePosition.Y = 53;

            plankPosition.X = (displayArea.Width - plankTexture.Width) / 2;
            plankPosition.Y = 38;

            selectBox.SetBounds(buttonTexture, selectButtonPosition);
            backBox.SetBounds(buttonTexture, backButtonPosition);
            dropBox.SetBounds(buttonTexture, dropButtonPosition);
            leftTriggerBox.SetBounds(buttonTexture, leftTriggerPosition);
            rightTriggerBox.SetBounds(buttonTexture, rightTriggerPosition);
            upArrowBox.SetBounds(upArrowTexture, upArrowPosition);
            downArrowBox.SetBounds(downArrowTexture, downArrowPosition);
        }

        /// <summary>
        /// Handles input in three modes. Back always closes the screen, and returns at once so no
        /// other action runs in the same frame. A browsing screen opens the Skills, Equipment or
        /// inventory screens or cycles players. A preview screen in combat cycles players with
        /// recomputed deltas or opens status effects. A preview screen outside combat ignores
        /// everything but Back.
        /// </summary>
        public override void HandleInput()
        {
            if (backBox.IsTriggered() || InputManager.IsActionTriggered(InputManager.Action.Back))
            {
                ExitScreen();
                return;
            }

            if (!delta)
            {
                if (selectBox.IsTriggered() || InputManager.IsActionTriggered(InputManager.Action.Ok))
                {
                    // Uses playerIndex to look up the combatant, so the Skills screen follows the
                    // member selected by cycling.
                    ScreenManager.AddScreen(new SkillScreen(Session.Party.Combatants[playerIndex]));
                }
                else if (dropBox.IsTriggered() || InputManager.IsActionTriggered(InputManager.Action.TakeView))
                {
                    ScreenManager.AddScreen(new EquipmentScreen(player));
                }
                else if (Session.Party.Players.Contains(player))
                {
                    // This screen closes itself before adding the inventory screen, so the two are
                    // swapped rather than stacked; false and true match the buttons labelled
                    // Equipment and Potions.
                    if (leftTriggerBox.IsTriggered() || InputManager.IsActionTriggered(InputManager.Action.PageLeft))
                    {
                        ExitScreen();
                        ScreenManager.AddScreen(new InventoryScreen(false));
                        return;
                    }
                    else if (rightTriggerBox.IsTriggered() || InputManager.IsActionTriggered(InputManager.Action.PageRight))
                    {
                        ExitScreen();
                        ScreenManager.AddScreen(new InventoryScreen(true));
                        return;
                    }
                    else if (InputManager.IsActionTriggered(InputManager.Action.CursorUp)
                          || upArrowBox.IsTriggered())
                    {
                        // Moves to the previous party member with wrap-around: with three players
                        // and index 0, the index becomes -1 and wraps to 2. The portrait is only
                        // refreshed when a different player results, as with a one-member party.
                        playerIndex--;

                        if (playerIndex < 0)
                        {
                            playerIndex = Session.Party.Players.Count - 1;
                        }

                        Player selectedPlayer = Session.Party.Players[playerIndex];

                        if (selectedPlayer != player)
                        {
                            this.player = selectedPlayer;
                            characterPortrait = player.ActivePortraitTexture;
                        }
                    }
                    else if (InputManager.IsActionTriggered(InputManager.Action.CursorDown)
                          || downArrowBox.IsTriggered())
                    {
                        // Moves to the next party member with wrap-around: with three players and
                        // index 2, the index becomes 3 and wraps to 0.
                        playerIndex++;

                        if (playerIndex >= Session.Party.Players.Count)
                        {
                            playerIndex = 0;
                        }

                        Player selectedPlayer = Session.Party.Players[playerIndex];

                        if (selectedPlayer != player)
                        {
                            this.player = selectedPlayer;
                            characterPortrait = player.ActivePortraitTexture;
                        }
                    }
                }
            }
            else if(CombatEngine.IsActive)
            {
                // Same wrap-around cycling as in browsing mode, except the deltas are recomputed
                // for the newly selected player so the difference column follows them.
                if (InputManager.IsActionTriggered(InputManager.Action.CursorUp)
                          || upArrowBox.IsTriggered())
                {
                    playerIndex--;

                    if (playerIndex < 0)
                    {
                        playerIndex = Session.Party.Players.Count - 1;
                    }

                    Player selectedPlayer = Session.Party.Players[playerIndex];

                    if (selectedPlayer != player)
                    {
                        this.player = selectedPlayer;
                        characterPortrait = player.ActivePortraitTexture;

                        CalculateDeltas();
                    }
                }
                else if (InputManager.IsActionTriggered(InputManager.Action.CursorDown)
                      || downArrowBox.IsTriggered())
                {
                    playerIndex++;

                    if (playerIndex >= Session.Party.Players.Count)
                    {
                        playerIndex = 0;
                    }

                    Player selectedPlayer = Session.Party.Players[playerIndex];

                    if (selectedPlayer != player)
                    {
                        this.player = selectedPlayer;
                        characterPortrait = player.ActivePortraitTexture;

                        CalculateDeltas();
                    }
                }
                else if (selectBox.IsTriggered() || InputManager.IsActionTriggered(InputManager.Action.Ok))
                {
                    // In combat the select button opens the status-effects screen for the player
                    // at playerIndex; DrawButtons labels it "Effects".
                    this.ScreenManager.AddScreen(new StatusEffectsScreen(Session.Party.Players[playerIndex]));
                }
            }
        }

        /// <summary>
        /// Draws the whole screen in one unscaled sprite batch; Deferred mode keeps draw calls in
        /// issue order, so later calls appear on top of earlier ones.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            Session.ScreenManager.GetAndBeginSpriteBatchNoScale(SpriteSortMode.Deferred, null);

            DrawStatistics();

            ScreenManager.SpriteBatch.End();
        }

        /// <summary>
        /// Layers from back to front: fade overlay, background, title plank, portrait and title,
        /// then the stat columns and finally the buttons.
        /// </summary>
        private void DrawStatistics()
        {
            var spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Draw(fadeTexture, screenRectangle, Color.White);
            spriteBatch.Draw(backgroundTexture, screenRectangle, Color.White);
            spriteBatch.Draw(plankTexture, plankPosition, Color.White);
            spriteBatch.Draw(characterPortrait, idlePortraitPosition, Color.White);
            spriteBatch.DrawString(Fonts.HeaderFont, "Statistics", statisticsNamePosition, Fonts.TitleColor);

            DrawPlayerDetails();
            DrawButtons();
        }

        /// <summary>
        /// Draws the button widgets for the current mode; the placement matches the bounds set in
        /// LoadContent and the inputs tested in HandleInput.
        /// </summary>
        private void DrawButtons()
        {
            // Buttons and arrows are drawn only while the screen is active, so they vanish while
            // another screen is on top.
            if (!IsActive)
            {
                return;
            }

            var spriteBatch = ScreenManager.SpriteBatch;

            // Browsing-only widgets; preview screens omit them, matching HandleInput, which
            // ignores those inputs when delta is set.
            if (!delta)
            {
                spriteBatch.Draw(buttonTexture, leftTriggerPosition, Color.White);
                Fonts.DrawCenteredText(spriteBatch, Fonts.ButtonNamesFont, "Equipment", leftTriggerPosition, buttonTexture.Bounds);

                spriteBatch.Draw(buttonTexture, rightTriggerPosition, Color.White);
                Fonts.DrawCenteredText(spriteBatch, Fonts.ButtonNamesFont, "Potions", rightTriggerPosition, buttonTexture.Bounds);
            }

            spriteBatch.Draw(buttonTexture, backButtonPosition, Color.White);
            Fonts.DrawCenteredText(spriteBatch, Fonts.ButtonNamesFont, "Back", backButtonPosition, buttonTexture.Bounds);

            if (!delta)
            {
                spriteBatch.Draw(buttonTexture, selectButtonPosition, Color.White);
                Fonts.DrawCenteredText(spriteBatch, Fonts.ButtonNamesFont, "Skills", selectButtonPosition, buttonTexture.Bounds);

                spriteBatch.Draw(buttonTexture, dropButtonPosition, Color.White);
                Fonts.DrawCenteredText(spriteBatch, Fonts.ButtonNamesFont, "Equipment", dropButtonPosition, buttonTexture.Bounds);

                spriteBatch.Draw(goldIcon, goldIconPosition, Color.White);
                spriteBatch.DrawString(Fonts.ButtonNamesFont, Fonts.GetGoldString(Session.Party.PartyGold), goldPosition, Color.White);
            }

            // Cycling arrows appear when browsing, and in preview only during combat, the two
            // cases where HandleInput cycles players.
            if (!delta || CombatEngine.IsActive)
            {
                spriteBatch.Draw(upArrowTexture, upArrowPosition, Color.White);
                spriteBatch.Draw(downArrowTexture, downArrowPosition, Color.White);                
            }

            // Drawn last in this method, so in combat the "Effects" label sits on top of any
            // "Skills" button at the same position.
            if (CombatEngine.IsActive)
            {
                spriteBatch.Draw(buttonTexture, selectButtonPosition, Color.White);
                Fonts.DrawCenteredText(spriteBatch, Fonts.ButtonNamesFont, "Effects", selectButtonPosition, buttonTexture.Bounds);
            }
        }

        /// <summary>
        /// Draws the name and three stat columns by moving currentTextPosition down 20 pixels per
        /// row and passing each row's delta slot to DrawStat. Column 1 runs from Level at Y 180 to
        /// Magical Armor at Y 400. In columns 2 and 3 the blank rows line up Damage and Fire at Y
        /// 300: column 2 goes Spirit 240, Resistances 280, Damage 300, and column 3 goes Immunity
        /// 240, then three steps, Fire 300.
        /// </summary>
        private void DrawPlayerDetails()
        {
            var spriteBatch = ScreenManager.SpriteBatch;

            if (player != null)
            {
                // Centres the name on characterNamePosition.X by shifting left half its measured
                // width.
                currentTextPosition = characterNamePosition;
                currentTextPosition.X -= Fonts.HeaderFont.MeasureString(player.Name).X / 2;

                spriteBatch.DrawString(Fonts.HeaderFont, player.Name, currentTextPosition, Fonts.TitleColor);

                currentTextPosition.X = firstColumnTextPosition.X;
                currentTextPosition.Y = firstColumnTextPosition.Y;

                // The level number is the count of levels gained plus one, so a character with no
                // gained levels shows Level 1.
                DrawStat("Level: " + (player.LevelingOrder.Levels.Count + 1), deltas[0], spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;

                DrawStat("Health: " + player.CurrentStatus["CHP"] + "/" + player.CurrentStatus["MHP"], deltas[1], spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;

                // Shows magic for magic users and energy otherwise, the same choice Current makes
                // for slot 2, so deltas[2] always matches the row drawn.
                if (player.CharacterClass.MagicUser)
                {
                    DrawStat("Magic: " + player.CurrentStatus["CMP"] + "/" + player.CurrentStatus["MMP"], deltas[2], spriteBatch);
                }
                else
                {
                    DrawStat("Energy: " + player.CurrentStatus["CEN"] + "/" + player.CurrentStatus["MEN"], deltas[2], spriteBatch);
                }

                currentTextPosition.Y += intervalBetweenEachInfo;

                // Experience and the skill-set header get no difference, so 0 is passed and
                // DrawStat draws nothing extra.
                DrawStat("Exp: " + player.Experience + "/" + player.ExperienceForNextLevel, 0, spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;

                DrawStat("Skill Set Levels: ", 0, spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;

                // Reads skill sets 0–2 directly, so the character's class must define at least
                // three, as CalculateDeltas also assumes.
                DrawStat(player.CharacterClass.SkillSets[0].Name + ": " + player.LevelingOrder.GetSkillSetLevels(0), deltas[4], spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;
                DrawStat(player.CharacterClass.SkillSets[1].Name + ": " + player.LevelingOrder.GetSkillSetLevels(1), deltas[5], spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;
                DrawStat(player.CharacterClass.SkillSets[2].Name + ": " + player.LevelingOrder.GetSkillSetLevels(2), deltas[6], spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;

                // Extra step leaves a blank row between the skill-set block and the armour stats.
                currentTextPosition.Y += intervalBetweenEachInfo;

                DrawStat("Weapon Power: " + Session.Party.partyCalculator[player, "[WPP]"], deltas[7], spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;
                DrawStat("Physical Armor: " + Session.Party.partyCalculator[player, "[ARP]"], deltas[8], spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;
                DrawStat("Magical Armor: " + Session.Party.partyCalculator[player, "[ARM]"], deltas[9], spriteBatch);

                currentTextPosition.X = secondColumnTextPosition.X;
                currentTextPosition.Y = secondColumnTextPosition.Y;

                DrawStat("Strength: " + Session.Party.partyCalculator[player, "[STR]"], deltas[10], spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;
                DrawStat("Stamina: " + Session.Party.partyCalculator[player, "[STA]"], deltas[11], spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;
                DrawStat("Speed: " + Session.Party.partyCalculator[player, "[SPD]"], deltas[12], spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;
                DrawStat("Dexterity: " + Session.Party.partyCalculator[player, "[DEX]"], deltas[13], spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;
                DrawStat("Luck: " + Session.Party.partyCalculator[player, "[LCK]"], deltas[14], spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;
                DrawStat("Intellect: " + Session.Party.partyCalculator[player, "[INT]"], deltas[15], spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;
                DrawStat("Spirit: " + Session.Party.partyCalculator[player, "[SPR]"], deltas[16], spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;

                currentTextPosition.Y += intervalBetweenEachInfo;

                DrawStat("Resistances: ", 0, spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;

                DrawStat("Damage: " + Session.Party.partyCalculator[player, "{DAM}"], deltas[17], spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;
                DrawStat("Physical: " + Session.Party.partyCalculator[player, "{PHY}"], deltas[18], spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;
                DrawStat("Magical: " + Session.Party.partyCalculator[player, "{MAG}"], deltas[19], spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;
                DrawStat("Slash: " + Session.Party.partyCalculator[player, "{SLS}"], deltas[20], spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;
                DrawStat("Pierce: " + Session.Party.partyCalculator[player, "{PRC}"], deltas[21], spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;
                DrawStat("Blunt: " + Session.Party.partyCalculator[player, "{BLN}"], deltas[22], spriteBatch);

                currentTextPosition.X = thirdColumnTextPosition.X;
                currentTextPosition.Y = thirdColumnTextPosition.Y;

                DrawStat("Health Regeneration: " + Session.Party.partyCalculator[player, "[HPR]"], deltas[23], spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;
                DrawStat("Mana Regeneration: " + Session.Party.partyCalculator[player, "[MPR]"], deltas[24], spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;
                DrawStat("Accuracy: " + Session.Party.partyCalculator[player, "[ACC]"], deltas[25], spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;
                DrawStat("Evasion: " + Session.Party.partyCalculator[player, "[EVA]"], deltas[26], spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;
                DrawStat("Critical Chance: " + Session.Party.partyCalculator[player, "[CRC]"], deltas[27], spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;
                // The value shown is 100 plus the calculator figure, as a percentage: a calculator
                // value of 50 shows "150%". The delta beside it is still the raw difference of the
                // calculator figure.
                DrawStat("Critical Damage: " + (100 + Session.Party.partyCalculator[player, "[CRD]"]) + "%", deltas[28], spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;
                DrawStat("Immunity: " + Session.Party.partyCalculator[player, "[IMM]"], deltas[29], spriteBatch);

                // Three steps after Immunity put Fire level with the Damage row in the second
                // column.
                currentTextPosition.Y += intervalBetweenEachInfo;
                currentTextPosition.Y += intervalBetweenEachInfo;
                currentTextPosition.Y += intervalBetweenEachInfo;

                DrawStat("Fire: " + Session.Party.partyCalculator[player, "{FIR}"], deltas[30], spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;
                DrawStat("Water: " + Session.Party.partyCalculator[player, "{WAT}"], deltas[31], spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;
                DrawStat("Earth: " + Session.Party.partyCalculator[player, "{ERT}"], deltas[32], spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;
                DrawStat("Air: " + Session.Party.partyCalculator[player, "{AIR}"], deltas[33], spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;
                DrawStat("Light: " + Session.Party.partyCalculator[player, "{LGH}"], deltas[34], spriteBatch);
                currentTextPosition.Y += intervalBetweenEachInfo;
                DrawStat("Dark: " + Session.Party.partyCalculator[player, "{DRK}"], deltas[35], spriteBatch);
            }
        }

        /// <summary>
        /// Draws the shield with the one-based position of the shown player above the party size.
        /// Example: index 1 in a party of four draws "2", then "4" 30 pixels lower (20 × 1.5). Each
        /// number is centred on scoreBoardPosition.X.
        /// </summary>
        private void DrawPlayerCount()
        {
            var spriteBatch = ScreenManager.SpriteBatch;
            Vector2 countPosition = new Vector2();

            spriteBatch.Draw(scoreBoardTexture, shieldPosition, Color.White);

            countPosition = scoreBoardPosition;
            countPosition.X = scoreBoardPosition.X - Fonts.GearInfoFont.MeasureString((playerIndex + 1).ToString()).X / 2;
            spriteBatch.DrawString(Fonts.GearInfoFont, (playerIndex + 1).ToString(), countPosition, Fonts.CountColor);

            countPosition.X = scoreBoardPosition.X - Fonts.GearInfoFont.MeasureString(Session.Party.Players.Count.ToString()).X / 2;
            countPosition.Y += intervalBetweenEachInfo * 1.5f;
            spriteBatch.DrawString(Fonts.GearInfoFont, Session.Party.Players.Count.ToString(), countPosition, Fonts.CountColor);
        }

        /// <summary>
        /// Draws one row in black at currentTextPosition and, for a non-zero delta, appends the
        /// signed difference immediately right of the text's measured width. Negative values show
        /// in red with a minus sign; for example, -4 becomes "-4". Positive values show in blue
        /// with a plus sign. A zero delta draws only the text.
        /// </summary>
        private void DrawStat(string text, int delta, SpriteBatch spriteBatch)
        {
            spriteBatch.DrawString(Fonts.DescriptionFont, text, currentTextPosition, Color.Black);

            if (delta < 0)
            {
                Vector2 deltaPosition = currentTextPosition + new Vector2(Fonts.DescriptionFont.MeasureString(text).X, 0);

                spriteBatch.DrawString(Fonts.DescriptionFont, "-" + (delta * -1), deltaPosition, Color.Red);
            }
            else if (delta > 0)
            {
                Vector2 deltaPosition = currentTextPosition + new Vector2(Fonts.DescriptionFont.MeasureString(text).X, 0);

                spriteBatch.DrawString(Fonts.DescriptionFont, "+" + delta, deltaPosition, Color.Blue);
            }
        }
    }
}
