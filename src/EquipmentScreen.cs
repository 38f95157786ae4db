/*
 * Shows the player's weapon and five armour pieces as a column of rows and lets the user pick one
 * to open an EquipmentSwapScreen for it. The constructor builds one input box for each entry of
 * slots, at the same positions Draw uses for the rows, so a tap lands on the row that is drawn
 * there. The two button boxes get their bounds in LoadContent, once the button texture's size is
 * known. HandleInput and Draw share selectedSlot, an index into slots that both taps and cursor
 * keys change, and OpenSwapScreen passes on the slot at that index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Shows a player's weapon and armour slots and opens the swap list for a slot.
    /// </summary>
    class EquipmentScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// The player whose gear is listed; the same object is handed to the swap screen, and Draw
        /// reads its name and worn pieces each time it runs.
        /// </summary>
        private Player player;

        /// <summary>
        /// The slots in display order; null is the weapon.
        /// </summary>
        private static readonly Armor.ArmorSlot?[] slots = new Armor.ArmorSlot?[]
        {
            null, Armor.ArmorSlot.Head, Armor.ArmorSlot.Body, Armor.ArmorSlot.Hands, Armor.ArmorSlot.Feet, Armor.ArmorSlot.Shield
        };

        /// <summary>
        /// Index into slots, and into slotBoxes, which is built in the same order, of the
        /// highlighted row; it starts at 0, the weapon row, and HandleInput keeps it between 0 and
        /// slots.Length − 1.
        /// </summary>
        private int selectedSlot;

        private Texture2D backgroundTexture;
        private Texture2D fadeTexture;
        private Texture2D plankTexture;
        private Texture2D buttonTexture;
        private Texture2D highlightTexture;

        private readonly List<InputBox> slotBoxes = new List<InputBox>();
        private InputBox backBox;
        private InputBox selectBox;

        #endregion

        #region Layout

        /// <summary>
        /// Top-left of the first row; each later row sits slotHeight (45) pixels lower, so the six
        /// rows run from y 130 down to 400.
        /// </summary>
        private readonly Vector2 firstSlotPosition = new Vector2(110, 130);
        private const int slotHeight = 45;
        private const int slotWidth = 580;
        private readonly Vector2 backButtonPosition = new Vector2(50, 437);
        private readonly Vector2 selectButtonPosition = new Vector2(669, 437);

        #endregion

        #region Initialization

        /// <summary>
        /// Creates the screen for a player's equipment.
        /// </summary>
        public EquipmentScreen(Player player)
        {
            this.player = player;
            IsPopup = true;

            // one box per slot, then the buttons
            for (int i = 0; i < slots.Length; i++)
            {
                // Same X, Y, width and height formula as the rows in Draw; changing one without
                // the other makes taps hit the wrong row.
                slotBoxes.Add(new InputBox(firstSlotPosition.X, firstSlotPosition.Y + i * slotHeight, slotWidth, slotHeight));
            }
            AddInputBox(slotBoxes);
            // Empty for now; SetBounds in LoadContent sizes both button boxes to the button
            // texture.
            backBox = new InputBox();
            selectBox = new InputBox();
            AddInputBox(backBox);
            AddInputBox(selectBox);
        }

        #endregion

        #region GameScreen Overrides

        /// <summary>
        /// Loads the equipment textures.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            backgroundTexture = content.Load<Texture2D>("Textures\\GameScreens\\GameScreenBkgd");
            fadeTexture = content.Load<Texture2D>("Textures\\GameScreens\\FadeScreen");
            plankTexture = content.Load<Texture2D>("Textures\\MainMenu\\MainMenuPlank03");
            buttonTexture = content.Load<Texture2D>("Textures\\Buttons\\PhoneButton");
            highlightTexture = content.Load<Texture2D>("Textures\\GameScreens\\HighlightLarge");

            backBox.SetBounds(buttonTexture, backButtonPosition);
            selectBox.SetBounds(buttonTexture, selectButtonPosition);
        }

        /// <summary>
        /// Opens the swap list for the chosen slot, or closes the screen.
        /// </summary>
        public override void HandleInput()
        {
            // Back is checked first and returns, so a call that also sees a slot tap or Ok only
            // closes the screen.
            if (backBox.IsTriggered() || InputManager.IsActionTriggered(InputManager.Action.Back))
            {
                ExitScreen();
                return;
            }

            // a tapped slot opens its swap list at once; the cursor keys move the highlight
            for (int i = 0; i < slotBoxes.Count; i++)
            {
                // A tap opens this row's swap list and returns at once, so the Ok and cursor
                // checks below don't also act in the same call.
                if (slotBoxes[i].IsTriggered())
                {
                    selectedSlot = i;
                    OpenSwapScreen();
                    return;
                }
                // Press or hover only moves the highlight; when several boxes qualify, the last
                // one in the loop wins.
                if (slotBoxes[i].IsDown() || slotBoxes[i].IsHover())
                {
                    selectedSlot = i;
                }
            }
            // Opens the list for whichever row is highlighted, whether a tap, hover or key set it,
            // or it is still the initial 0.
            if (selectBox.IsTriggered() || InputManager.IsActionTriggered(InputManager.Action.Ok))
            {
                OpenSwapScreen();
            }
            else if (InputManager.IsActionTriggered(InputManager.Action.CursorUp))
            {
                // Adding slots.Length before the modulo keeps the value non-negative, because C#'s
                // % keeps the sign of a negative left side; from 0 this gives (0 + 6 − 1) % 6 = 5,
                // so Up on the weapon row wraps to Shield.
                selectedSlot = (selectedSlot + slots.Length - 1) % slots.Length;
            }
            else if (InputManager.IsActionTriggered(InputManager.Action.CursorDown))
            {
                // From the last row, (5 + 1) % 6 = 0 wraps back to the weapon row.
                selectedSlot = (selectedSlot + 1) % slots.Length;
            }
        }

        /// <summary>
        /// Draws the equipment slots and buttons.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // The batch begun here is closed by the End call at the end of Draw, and every draw
            // call in between goes into it.
            SpriteBatch spriteBatch = ScreenManager.GetAndBeginSpriteBatchNoScale(SpriteSortMode.Deferred, null);
            Rectangle display = InfiniteCaveGame.DISPLAY_RECTANGLE;

            // background, plank and title
            spriteBatch.Draw(fadeTexture, display, Color.White);
            // The fade texture lies under the background, both across the full display rectangle.
            spriteBatch.Draw(backgroundTexture, display, Color.White);
            // Centres the plank horizontally by taking half the width left over, at a fixed y of
            // 38.
            Vector2 plankPosition = new Vector2((display.Width - plankTexture.Width) / 2, 38);
            spriteBatch.Draw(plankTexture, plankPosition, Color.White);
            string title = player.Name + "'s Equipment";
            spriteBatch.DrawString(Fonts.HeaderFont, title,
                new Vector2((display.Width - Fonts.HeaderFont.MeasureString(title).X) / 2, 53), Fonts.TitleColor);

            // one row per slot: its name, then the piece worn there
            for (int i = 0; i < slots.Length; i++)
            {
                Vector2 position = new Vector2(firstSlotPosition.X, firstSlotPosition.Y + i * slotHeight);
                bool isSelected = i == selectedSlot;
                if (isSelected)
                {
                    // The highlight is 5 pixels shorter than the row (40 of 45), leaving a gap
                    // above the next row.
                    spriteBatch.Draw(highlightTexture, new Rectangle((int)position.X, (int)position.Y, slotWidth, slotHeight - 5), Color.White);
                }
                // Only the piece's name takes the highlight colour; the slot label below always
                // uses CaptionColor.
                Color color = isSelected ? Fonts.HighlightColor : Fonts.DisplayColor;
                spriteBatch.DrawString(Fonts.CaptionFont, SlotName(slots[i]), position + new Vector2(10, 8), Fonts.CaptionColor);
                // Null when nothing is worn in the slot; the row then shows "(none)" and no icon.
                Equipment worn = GetEquipped(slots[i]);
                if (worn != null && worn.IconTexture != null)
                {
                    spriteBatch.Draw(worn.IconTexture, new Rectangle((int)position.X + 120, (int)position.Y + 2, 36, 36), Color.White);
                }
                // The name starts 165 pixels in, right of the 36-pixel icon placed at 120, and is
                // given 405 pixels (580 − 175) as its width.
                Fonts.DrawString(spriteBatch, Fonts.GearInfoFont, worn == null ? "(none)" : worn.Name, position + new Vector2(165, 8), slotWidth - 175, color);
            }

            // buttons, only while this screen has the input
            if (IsActive)
            {
                spriteBatch.Draw(buttonTexture, backButtonPosition, Color.White);
                Fonts.DrawCenteredText(spriteBatch, Fonts.ButtonNamesFont, "Back", backButtonPosition, buttonTexture.Bounds);
                spriteBatch.Draw(buttonTexture, selectButtonPosition, Color.White);
                Fonts.DrawCenteredText(spriteBatch, Fonts.ButtonNamesFont, "Change", selectButtonPosition, buttonTexture.Bounds);
            }

            spriteBatch.End();
        }

        #endregion

        #region Slots

        /// <summary>
        /// Opens the swap list for the selected slot.
        /// </summary>
        private void OpenSwapScreen()
        {
            // A new swap screen is pushed on each call; for the weapon row the slot passed is
            // null.
            ScreenManager.AddScreen(new EquipmentSwapScreen(player, slots[selectedSlot]));
        }

        /// <summary>
        /// The piece the player wears in a slot (null = the weapon), or null.
        /// </summary>
        private Equipment GetEquipped(Armor.ArmorSlot? slot)
        {
            // A null slot stands for the weapon row, which is read from the player's weapon and
            // not from the armour list.
            if (!slot.HasValue)
            {
                return player.GetEquippedWeapon();
            }
            // Takes the first Armor in EquippedEquipment whose Slot matches; when none matches,
            // FirstOrDefault gives null.
            return player.EquippedEquipment.OfType<Armor>().FirstOrDefault(armor => armor.Slot == slot.Value);
        }

        /// <summary>
        /// The label of a slot.
        /// </summary>
        private static string SlotName(Armor.ArmorSlot? slot)
        {
            // Armour rows show the enum member's name, such as "Head"; only the null entry is
            // labelled "Weapon".
            return slot.HasValue ? slot.Value.ToString() : "Weapon";
        }

        #endregion
    }
}
