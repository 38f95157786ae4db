/*
 * Shows a list of cave floors with suggested level and chest progress, and moves the player to the
 * chosen floor. The base ListScreen supplies the list and selection handling; this class supplies
 * the data, the column layout and the travel action.
 */
using System;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Newtonsoft.Json;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    class PortalScreen : ListScreen<FloorInfo>
    {
        /// <summary>
        /// Column offsets are added one after another: the name column at 0, level at 242, chests
        /// at 484 from the row start.
        /// </summary>
        private const int nameColumnInterval = 0;
        private const int levelColumnInterval = 242;
        private const int chestsColumnInterval = 242;
        private ReadOnlyCollection<FloorInfo> dataList;

        protected string nameColumnText = "Floor";
        private string levelColumnText = "Suggested Level";
        private string chestsColumnText = "Chests";

        public PortalScreen(ReadOnlyCollection<FloorInfo> dataList)
        {
            this.dataList = dataList;
            titleText = "Portal";
            backButtonText = "Back";
            selectButtonText = "Travel";
            drawGold = false;
        }

        public override ReadOnlyCollection<FloorInfo> GetDataList()
        {
            return dataList;
        }

        /// <summary>
        /// The screen closes first, then the map changes to "LVL" followed by the floor number, for
        /// example "LVL3"; the return portal is named "TownPortal".
        /// </summary>
        protected override void SelectTriggered(FloorInfo choice)
        {
            ExitScreen();
            Portal reversePortal = new Portal();
            reversePortal.DestinationMapPortalName = "TownPortal";
            Session.ChangeMap("LVL" + choice.Floor, reversePortal);
        }

        public override void HandleInput()
        {
            // The main-menu action opens the main menu on top of this screen and skips the base
            // list input for that frame.
            if (InputManager.IsActionTriggered(InputManager.Action.MainMenu))
            {
                this.ScreenManager.AddScreen(new MainMenuScreen());
            }
            else
            {
                base.HandleInput();
            }
        }

        protected override void DrawEntry(FloorInfo entry, Vector2 position, bool isSelected)
        {
            if (entry == null)
            {
                throw new ArgumentNullException("entry");
            }

            // Draw text
            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;
            Vector2 textPosition = position;
            Color color = isSelected ? Fonts.HighlightColor : Fonts.DisplayColor;

            // Text sits 12 pixels below the row position.
            textPosition.Y += 12;
            textPosition.X += nameColumnInterval;
            spriteBatch.DrawString(
                Fonts.GearInfoFont, entry.Floor.ToString(), textPosition, color);
            textPosition.X += levelColumnInterval;
            // The level is truncated toward zero for display, so 4.7 shows as "4".
            spriteBatch.DrawString(
                Fonts.GearInfoFont, ((int)entry.Level).ToString(), textPosition, color);
            textPosition.X += chestsColumnInterval;
            // Chests show as found over total, for example "2/5".
            spriteBatch.DrawString(
                Fonts.GearInfoFont, entry.Chests + "/" + entry.MaxChests, textPosition, color);
        }

        protected override void DrawColumnHeaders()
        {
            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;
            Vector2 textPosition = listEntryStartPosition;

            textPosition.X += nameColumnInterval;
            // An empty or null header skips drawing, but the next column still moves over by its
            // offset.
            if (!string.IsNullOrEmpty(nameColumnText))
            {
                spriteBatch.DrawString(Fonts.CaptionFont, nameColumnText, textPosition, Fonts.CaptionColor);
            }

            textPosition.X += levelColumnInterval;
            if (!String.IsNullOrEmpty(levelColumnText))
            {
                spriteBatch.DrawString(Fonts.CaptionFont, levelColumnText, textPosition, Fonts.CaptionColor);
            }

            textPosition.X += chestsColumnInterval;
            if (!String.IsNullOrEmpty(chestsColumnText))
            {
                spriteBatch.DrawString(Fonts.CaptionFont, chestsColumnText, textPosition, Fonts.CaptionColor);
            }
        }

        /// <summary>
        /// Only checks the entry; no description is drawn for a floor.
        /// </summary>
        protected override void DrawSelectedDescription(FloorInfo entry)
        {
            if (entry == null)
            {
                throw new ArgumentNullException("entry");
            }
        }

    }

    class FloorInfo
    {
        public int Floor;
        /// <summary>
        /// A double, though it is shown as a truncated integer.
        /// </summary>
        public double Level;
        public int Chests;
        public int MaxChests;
    }
}
