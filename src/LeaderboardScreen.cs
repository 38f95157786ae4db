/*
 * Shows a leaderboard that the player can switch between a global view and a local view with the
 * page triggers. Each view keeps its own cached list, and that list stays null until
 * LeaderboardService answers a request. The callback built by PopulateLeaderboard stores the
 * returned entries, refreshes the list boxes and moves the selection to the player's own row.
 * While a list is still missing, errorString holds a loading message. Rows are drawn in fixed
 * columns, and pressing Y on a row asks for confirmation before a report about that entry is
 * submitted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using InfiniteCave.GameData;

namespace InfiniteCave
{
    class LeaderboardScreen : ListScreen<LeaderboardEntry>
    {
        #region
        // Define our column strings and intervals:
        private const int nameColumnInterval = 53;
        private const int rankColumnInterval = 282;
        private const int floorColumnInterval = 87;
        private const int levelColumnInterval = 87;
        protected string nameColumnText = "Name";
        protected string rankColumnText = "Rank";
        protected string floorColumnText = "Floor";
        protected string levelColumnText = "Level";
        #endregion

        /// <summary>
        /// Icon drawn beside entries whose Paid flag is set.
        /// </summary>
        private Texture2D paidTexture;

        /// <summary>
        /// This starts false, so the screen opens on the local view.
        /// </summary>
        protected bool isGlobal;
        /// <summary>
        /// A null list means that view has not loaded yet, so switching to it starts a new request.
        /// </summary>
        List<LeaderboardEntry> globalData;
        List<LeaderboardEntry> localData;
        /// <summary>
        /// Holds the entry to report while the confirmation box is open, because the Accepted
        /// handler gets no entry of its own.
        /// </summary>
        LeaderboardEntry reportedPlayer;

        /// <summary>
        /// Returns an empty read-only list instead of null while the current view has not loaded,
        /// so callers can always read Count.
        /// </summary>
        public override ReadOnlyCollection<LeaderboardEntry> GetDataList()
        {
            if (isGlobal)
            {
                if (globalData == null)
                {
                    return new List<LeaderboardEntry>().AsReadOnly();
                }
                return globalData.AsReadOnly();
            }
            else
            {
                if (localData == null)
                {
                    return new List<LeaderboardEntry>().AsReadOnly();
                }              
                return localData.AsReadOnly();
            }
        }

        public LeaderboardScreen()
        {
            this.backButtonText = "Back";
            this.errorString = "Loading leaderboard...";
            SetTitleText();
        }

        private void SetTitleText()
        {
            this.titleText = isGlobal ? "Global" : "Local";
        }

        public override void LoadContent()
        {            
            // Calls the base class first, then starts the first fetch for the current view, which
            // is local at this point.
            base.LoadContent();

            ResetTriggerText();
            
            LeaderboardService.GetLeaderboardAsync(
                PopulateLeaderboard(isGlobal), 
                Session.singleton.originalGuid, isGlobal,
                InfiniteCaveGame.Version);

            ContentManager content = this.ScreenManager.Game.Content;
            paidTexture = content.Load<Texture2D>("Textures/Gear/Gems01e");
        }

        protected override void SelectTriggered(LeaderboardEntry entry)
        {
        }

        protected override void ButtonXPressed(LeaderboardEntry entry)
        {
            
        }

        /// <summary>
        /// This does the same as PageScreenRight: both triggers flip between the two views.
        /// </summary>
        protected override void PageScreenLeft()
        {
            isGlobal = !isGlobal;

            ResetTriggerText();

            SetTitleText();

            // A cached list is shown at once, and only a view that has never loaded successfully
            // asks the service again.
            if ((isGlobal ? globalData : localData) == null)
            {
                this.errorString = "Loading leaderboard...";

                LeaderboardService.GetLeaderboardAsync(
                    PopulateLeaderboard(isGlobal),
                    Session.singleton.originalGuid, isGlobal,
                    InfiniteCaveGame.Version);
            }
            else
            {
                this.errorString = null;
                UpdateListBoxes();
                updateSelectedIndex();
            }
        }

        protected override void PageScreenRight()
        {
            isGlobal = !isGlobal;

            ResetTriggerText();

            SetTitleText();

            if ((isGlobal ? globalData : localData) == null)
            {
                this.errorString = "Loading leaderboard...";

                LeaderboardService.GetLeaderboardAsync(
                    PopulateLeaderboard(isGlobal),
                    Session.singleton.originalGuid, isGlobal,
                    InfiniteCaveGame.Version);
            }
            else
            {
                this.errorString = null;
                UpdateListBoxes();
                updateSelectedIndex();
            }
        }

        /// <summary>
        /// Selects the first entry flagged as the player's own, then scrolls so up to two rows
        /// above it stay in view. For example, i = 5 shows from row 3, and i = 1 is clamped to 0.
        /// If no entry is flagged, the selection stays where it was.
        /// </summary>
        private void updateSelectedIndex()
        {
            var datalist = GetDataList();

            for (int i = 0; i < datalist.Count; i++)
            {
                if (datalist[i].User)
                {
                    this.SelectedIndex = i;
                    this.EnsureVisible(Math.Max(0, i - 2));
                    break;
                }
            }
        }

        /// <summary>
        /// The isGlobal parameter hides the field. The lambda captures the value from request time,
        /// so a late reply is stored in the list that asked for it even if the player has switched
        /// views since.
        /// </summary>
        private Action<string, LeaderboardEntry[]> PopulateLeaderboard(bool isGlobal)
        {
            return (error, entries) =>
            {
                // On error only the message is set, and the cached list stays null so a later
                // switch retries the request.
                if (!string.IsNullOrEmpty(error))
                {
                    this.errorString = error;
                }
                else
                {
                    this.errorString = null;
                    if (isGlobal)
                    {
                        this.globalData = new List<LeaderboardEntry>(entries);
                    }
                    else
                    {
                        this.localData = new List<LeaderboardEntry>(entries);
                    }

                    UpdateListBoxes();
                    updateSelectedIndex();
                }
            };
        }

        /// <summary>
        /// During combat both trigger labels are cleared. Otherwise only the right label is set,
        /// and it names the view a switch would open.
        /// </summary>
        protected virtual void ResetTriggerText()
        {
            if (CombatEngine.IsActive)
            {
                this.leftTriggerText = this.rightTriggerText = String.Empty;
            }
            else
            {
                if (isGlobal == false)
                {
                    this.rightTriggerText = "Global";
                }
                else
                {
                    this.rightTriggerText = "Local";
                }
            }

            UpdateListBoxes();
            UpdateTriggerBoxes();
        }

        public override void Draw(GameTime gameTime)
        {
            // Cleared before each draw because DrawEntry sets it back to Report only when it draws
            // the selected row, so the label shows only while a row is selected.
            this.yButtonText = string.Empty;
            base.Draw(gameTime);
        }

        protected override void DrawEntry(LeaderboardEntry entry, Vector2 position, bool isSelected)
        {           
            #region First step: check input
            // Check input
            if (entry == null)
            {
                // Rejects a null entry before any drawing.
                throw new ArgumentNullException("entry");
            }
            #endregion
            SpriteBatch sb = this.ScreenManager.SpriteBatch;
            Vector2 entryPosition = position;
            // The player's own rows use the highlight color.
            Color color = entry.User ? Fonts.HighlightColor : Fonts.DisplayColor;

            if (entry.Paid)
                sb.Draw(this.paidTexture, entryPosition + this.iconOffset, Color.White);

            // The text is moved 12 pixels down from the row's top, while the paid icon above uses
            // the row position plus iconOffset.
            entryPosition.Y += 1 * 12;

            // Now draw the Name:
            entryPosition.X += nameColumnInterval;
            Fonts.DrawString(sb, Fonts.GearInfoFont, entry.Name, entryPosition, 250, color);

            // Draw the Rank:
            entryPosition.X += rankColumnInterval;
            sb.DrawString(Fonts.GearInfoFont, entry.Rank.ToString(), entryPosition, color);

            // Draw the deepest floor:
            entryPosition.X += floorColumnInterval;
            sb.DrawString(Fonts.GearInfoFont, entry.DeepestFloor.ToString(), entryPosition, color);

            // Draw the highest level:
            entryPosition.X += floorColumnInterval;
            sb.DrawString(Fonts.GearInfoFont, entry.HighestLevel.ToString(), entryPosition, color);

            if (isSelected)
            {
                yButtonText = "Report";
            }
        }
        
        protected override void DrawSelectedDescription(LeaderboardEntry entry)
        {
        }

        /// <summary>
        /// Walks the same cumulative offsets as DrawEntry, starting from listEntryStartPosition, so
        /// each header lines up with its column.
        /// </summary>
        protected override void DrawColumnHeaders()
        {
            SpriteBatch sb = this.ScreenManager.SpriteBatch;
            Vector2 position = this.listEntryStartPosition;

            // Move to the correct, position, then draw the column headers
            position.X += nameColumnInterval;
            // A header is skipped when its text is null or empty, but the X offset still advances
            // so the later headers keep their places.
            if (!string.IsNullOrEmpty(this.nameColumnText))
            {
                sb.DrawString(
                    Fonts.CaptionFont,
                    this.nameColumnText,
                    position,
                    Fonts.CaptionColor);
            }

            position.X += rankColumnInterval;
            if (!string.IsNullOrEmpty(this.floorColumnText))
            {
                sb.DrawString(
                    Fonts.CaptionFont,
                    this.rankColumnText,
                    position,
                    Fonts.CaptionColor);
            }

            position.X += floorColumnInterval;
            if (!string.IsNullOrEmpty(this.floorColumnText))
            {
                sb.DrawString(
                    Fonts.CaptionFont,
                    this.floorColumnText,
                    position,
                    Fonts.CaptionColor);
            }

            position.X += floorColumnInterval;
            if (!string.IsNullOrEmpty(this.levelColumnText))
            {
                sb.DrawString(
                    Fonts.CaptionFont,
                    this.levelColumnText,
                    position,
                    Fonts.CaptionColor);
            }
        }

        private bool CanSelectEntry(Item entry)
        {
            return false;
        }

        protected override void ButtonYPressed(LeaderboardEntry entry)
        {            
            // Saved before the box opens, because ConfirmReport reads it later.
            reportedPlayer = entry;

            MessageBoxScreen messageBox = new MessageBoxScreen(
                "Do you wish to report this player?",
                false);
            // ConfirmReport runs only if the player accepts the message box.
            messageBox.Accepted += ConfirmReport;
            this.ScreenManager.AddScreen(messageBox);
        }

        /// <summary>
        /// Sends the saved entry's name, rank, deepest floor and highest level, with the player's
        /// GUID and the game version, to the report service.
        /// </summary>
        private void ConfirmReport(object sender, EventArgs e)
        {
            LeaderboardService.SubmitReport(
                new LeaderboardService.LeaderboardReport()
                {
                    Guid = InfiniteCaveGame.PlayerGuid.ToString(),
                    ReportName = reportedPlayer.Name,
                    ReportRank = reportedPlayer.Rank,
                    ReportFloor = reportedPlayer.DeepestFloor,
                    ReportLevel = reportedPlayer.HighestLevel,
                    Version = InfiniteCaveGame.Version
                }, InfiniteCaveGame.Version);
        }
    }
}
