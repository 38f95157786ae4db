using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Store where the party buys and sells gear. Its pages are the store's categories, whose
    /// stock is bought, and a last page listing the party's inventory, which is sold; the
    /// triggers page through them. The stock
    /// stays as it is until a deeper floor is reached (Session.EncounterStore regenerates it when
    /// the categories' LastGenerated differs from the deepest floor).
    /// </summary>
    class StoreScreen : ListScreen<ContentEntry<Gear>>
    {
        #region Fields

        private Store store;

        /// <summary>
        /// The page shown: a category's index, or the category count for the sell page.
        /// </summary>
        private int pageIndex;

        /// <summary>
        /// The stock of the category shown, as rows of one each.
        /// </summary>
        private List<ContentEntry<Gear>> stockRows = new List<ContentEntry<Gear>>();

        /// <summary>
        /// The level the stock was generated at (the deepest level, shown as the floor's maximum
        /// level; see the help text).
        /// </summary>
        private int storeLevel;

        /// <summary>
        /// Column offsets from the row's left edge.
        /// </summary>
        private const int nameColumnInterval = 50;
        private const int countColumnInterval = 330;
        private const int levelColumnInterval = 400;
        private const int priceColumnInterval = 470;

        #endregion

        #region Properties

        /// <summary>
        /// Whether the screen lists the inventory to sell.
        /// </summary>
        public bool IsSelling
        {
            get { return pageIndex == store.StoreCategories.Count; }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Creates the screen for a store.
        /// </summary>
        public StoreScreen(Store store)
        {
            if (store == null || store.StoreCategories.Count == 0)
            {
                throw new ArgumentNullException("store");
            }

            this.store = store;
            IsPopup = true;
            storeLevel = (int)Session.singleton.deepestLevel;

            // The stock is now the one for the deepest floor (Session.EncounterStore has just made
            // it if it was older): recording that keeps it until a deeper floor is reached.
            foreach (StoreCategory category in store.StoreCategories)
            {
                category.LastGenerated = Session.singleton.deepestFloor;
            }

            backButtonText = "Leave";
            ShowPage(0);
        }

        #endregion

        #region Prices

        /// <summary>
        /// The gold the store pays for a piece of gear: half its value.
        /// </summary>
        public static int GetSellPrice(Gear gear)
        {
            return gear.GoldValue / 2;
        }

        #endregion

        #region Buying and Selling

        /// <summary>
        /// Buys one piece of gear into the inventory. Returns false, changing nothing, when the
        /// party lacks the gold.
        /// </summary>
        public bool Buy(Gear gear)
        {
            Party party = Session.Party;
            if (party.PartyGold < gear.GoldValue)
            {
                return false;
            }

            party.PartyGold -= gear.GoldValue;
            party.AddToInventory(gear, 1);
            AudioManager.PlayCue("Money");
            return true;
        }

        /// <summary>
        /// Sells one piece of the gear from the inventory for its sell price.
        /// </summary>
        public void Sell(Gear gear)
        {
            Party party = Session.Party;
            party.RemoveFromInventory(gear, 1);
            party.PartyGold += GetSellPrice(gear);
            AudioManager.PlayCue("Money");
        }

        #endregion

        #region Views

        /// <summary>
        /// Shows a page: a category's stock to buy, or the inventory to sell.
        /// </summary>
        private void ShowPage(int index)
        {
            int pageCount = store.StoreCategories.Count + 1;
            pageIndex = (index + pageCount) % pageCount;

            if (IsSelling)
            {
                stockRows.Clear();
                selectButtonText = "Sell";
            }
            else
            {
                List<Gear> stock = store.StoreCategories[pageIndex].AvailableGear ?? new List<Gear>();
                stockRows = stock
                    .Select(gear => new ContentEntry<Gear>() { Content = gear, ContentName = gear.AssetName, Count = 1 })
                    .ToList();
                selectButtonText = "Buy";
            }

            // The title names the page and the triggers its neighbours.
            titleText = GetPageName(pageIndex);
            leftTriggerText = GetPageName((pageIndex + pageCount - 1) % pageCount);
            rightTriggerText = GetPageName((pageIndex + 1) % pageCount);
            SelectedIndex = 0;
            EnsureVisible(0);
            UpdateListBoxes();
            UpdateTriggerBoxes();
        }

        /// <summary>
        /// A page's name: the sell page's, or a category's from the kind of gear it holds.
        /// </summary>
        private string GetPageName(int index)
        {
            if (index == store.StoreCategories.Count)
            {
                return "Sell";
            }

            List<Gear> gear = store.StoreCategories[index].AvailableGear;
            if (gear == null || gear.Count == 0)
            {
                return "Goods";
            }
            if (gear[0] is Weapon)
            {
                return "Weapons";
            }
            if (gear[0] is Armor)
            {
                return "Armor";
            }
            if (gear[0] is Item)
            {
                return "Items";
            }
            return "Goods";
        }

        #endregion

        #region ListScreen Overrides

        /// <summary>
        /// The stock of the current category, or the inventory while selling.
        /// </summary>
        public override ReadOnlyCollection<ContentEntry<Gear>> GetDataList()
        {
            return IsSelling ? Session.Party.Inventory : stockRows.AsReadOnly();
        }

        /// <summary>
        /// Buys or sells one piece of the selected gear; buying without the gold is refused.
        /// </summary>
        protected override void SelectTriggered(ContentEntry<Gear> entry)
        {
            if (IsSelling)
            {
                Sell(entry.Content);
                UpdateListBoxes();
            }
            else if (!Buy(entry.Content))
            {
                ScreenManager.AddScreen(new MessageBoxScreen("Store", "You do not have enough gold for " + entry.Content.Name + ".", "OK"));
            }
        }

        /// <summary>
        /// Shows the previous page.
        /// </summary>
        protected override void PageScreenLeft()
        {
            ShowPage(pageIndex - 1);
        }

        /// <summary>
        /// Shows the next page.
        /// </summary>
        protected override void PageScreenRight()
        {
            ShowPage(pageIndex + 1);
        }

        #endregion

        #region GameScreen Overrides

        /// <summary>
        /// Draws the store's categories, gear and buttons; an empty list says so.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            errorString = GetDataList().Count > 0 ? null :
                (IsSelling ? "You have nothing to sell." : "Nothing for sale.");
            base.Draw(gameTime);
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Draws one row: icon, name, count (when selling), level and price.
        /// </summary>
        protected override void DrawEntry(ContentEntry<Gear> entry, Vector2 position, bool isSelected)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Gear gear = entry.Content;
            Color color = isSelected ? Fonts.HighlightColor : Fonts.DisplayColor;
            Vector2 textPosition = position + new Vector2(0, 10);

            if (gear.IconTexture != null)
            {
                spriteBatch.Draw(gear.IconTexture, position + new Vector2(0, 4), Color.White);
            }
            Fonts.DrawString(spriteBatch, Fonts.GearInfoFont, gear.Name, textPosition + new Vector2(nameColumnInterval, 0), countColumnInterval - nameColumnInterval - 10, color);
            if (IsSelling)
            {
                spriteBatch.DrawString(Fonts.GearInfoFont, entry.Count.ToString(), textPosition + new Vector2(countColumnInterval, 0), color);
            }
            spriteBatch.DrawString(Fonts.GearInfoFont, gear.MinimumCharacterLevel.ToString(), textPosition + new Vector2(levelColumnInterval, 0), color);

            // Gear the party cannot afford is priced in grey.
            int price = IsSelling ? GetSellPrice(gear) : gear.GoldValue;
            Color priceColor = !IsSelling && price > Session.Party.PartyGold ? Fonts.RestrictionColor : color;
            spriteBatch.DrawString(Fonts.GearInfoFont, Fonts.GetGoldString(price), textPosition + new Vector2(priceColumnInterval, 0), priceColor);
        }

        /// <summary>
        /// Draws the selected gear's description.
        /// </summary>
        protected override void DrawSelectedDescription(ContentEntry<Gear> entry)
        {
            DrawDescription(entry.Content.Description);
        }

        /// <summary>
        /// Draws the column headers and the store's level.
        /// </summary>
        protected override void DrawColumnHeaders()
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Vector2 position = listEntryStartPosition;
            spriteBatch.DrawString(Fonts.CaptionFont, IsSelling ? "Inventory" : "Gear", position + new Vector2(nameColumnInterval, 0), Fonts.CaptionColor);
            if (IsSelling)
            {
                spriteBatch.DrawString(Fonts.CaptionFont, "Qty", position + new Vector2(countColumnInterval, 0), Fonts.CaptionColor);
            }
            spriteBatch.DrawString(Fonts.CaptionFont, "Lvl", position + new Vector2(levelColumnInterval, 0), Fonts.CaptionColor);
            spriteBatch.DrawString(Fonts.CaptionFont, "Price", position + new Vector2(priceColumnInterval, 0), Fonts.CaptionColor);

            // The store tells the floor's maximum level (see the help text).
            spriteBatch.DrawString(Fonts.CaptionFont, "Store Level " + storeLevel, position + new Vector2(priceColumnInterval + 70, 0), Fonts.CaptionColor);
        }

        #endregion
    }
}
