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
    /// The heads-up display drawn over the map and combat: a strip along the bottom of the screen
    /// with each party member's portrait, name, HP and MP (in combat, those of the fight), and the
    /// action text of combat at the top.
    /// </summary>
    class Hud
    {
        #region Constants

        /// <summary>
        /// Height of the strip along the bottom of the screen.
        /// </summary>
        public const int Height = 80;

        /// <summary>
        /// Widest a party member's panel gets.
        /// </summary>
        private const int maximumPanelWidth = 200;

        /// <summary>
        /// Portraits are drawn at this scale (a 96x144 portrait fills 48x72).
        /// </summary>
        private const float portraitScale = 0.5f;

        /// <summary>
        /// Height of an HP or MP bar.
        /// </summary>
        private const int barHeight = 8;

        private static readonly Color hpColor = new Color(200, 40, 40);
        private static readonly Color mpColor = new Color(50, 90, 210);
        private static readonly Color barBackgroundColor = new Color(40, 30, 20);

        #endregion

        #region Fields

        private ScreenManager screenManager;

        /// <summary>
        /// The translucent background of the strip and of the action text.
        /// </summary>
        private Texture2D fadeTexture;

        /// <summary>
        /// One white pixel, stretched and tinted into the bars.
        /// </summary>
        private Texture2D blankTexture;

        #endregion

        #region Properties

        /// <summary>
        /// Text describing the current combat action.
        /// </summary>
        public string ActionText { get; set; }

        #endregion

        #region Initialization

        /// <summary>
        /// Creates the hud for a screen manager.
        /// </summary>
        public Hud(ScreenManager screenManager)
        {
            this.screenManager = screenManager;
        }

        /// <summary>
        /// Loads the hud's textures.
        /// </summary>
        public void LoadContent()
        {
            ContentManager content = screenManager.Game.Content;
            fadeTexture = content.Load<Texture2D>("Textures\\GameScreens\\FadeScreen");

            blankTexture = new Texture2D(screenManager.GraphicsDevice, 1, 1);
            blankTexture.SetData(new[] { Color.White });
        }

        #endregion

        #region Layout

        /// <summary>
        /// The strip along the bottom of the screen.
        /// </summary>
        public static Rectangle StripBounds
        {
            get
            {
                Rectangle display = InfiniteCaveGame.DISPLAY_RECTANGLE;
                return new Rectangle(display.X, display.Bottom - Height, display.Width, Height);
            }
        }

        /// <summary>
        /// The panel of the party member at index, of count members: the strip is shared out
        /// evenly, each panel at most maximumPanelWidth wide, the panels centred.
        /// </summary>
        public static Rectangle GetPanelBounds(int index, int count)
        {
            Rectangle strip = StripBounds;
            int panelWidth = Math.Min(maximumPanelWidth, strip.Width / Math.Max(1, count));
            int left = strip.X + (strip.Width - panelWidth * count) / 2;
            return new Rectangle(left + index * panelWidth, strip.Y, panelWidth, strip.Height);
        }

        /// <summary>
        /// The member's combatant in the current fight, or null outside combat.
        /// </summary>
        public static Combatant FindCombatant(Player player)
        {
            if (!CombatEngine.IsActive)
            {
                return null;
            }

            return CombatEngine.Players.Find(combatant => combatant.Character == player);
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the hud; begins and ends its own sprite batch.
        /// </summary>
        public void Draw()
        {
            Party party = Session.Party;
            if (party == null)
            {
                return;
            }

            SpriteBatch spriteBatch = screenManager.GetAndBeginSpriteBatchNoScale(SpriteSortMode.Deferred, null);

            // the strip and each member's panel
            // in a fight its own players: a multiplayer fight's are made for it
            List<Player> players = CombatEngine.IsActive ? CombatEngine.Players.Select(combatant => combatant.Character).OfType<Player>().ToList() : party.Players;
            spriteBatch.Draw(fadeTexture, StripBounds, Color.White);
            for (int i = 0; i < players.Count; i++)
            {
                DrawPlayer(spriteBatch, players[i], GetPanelBounds(i, players.Count));
            }

            // the action text of a fight, centred at the top between combat's button columns
            if (CombatEngine.IsActive && !string.IsNullOrEmpty(ActionText))
            {
                Vector2 size = Fonts.HeaderFont.MeasureString(ActionText);
                Rectangle back = new Rectangle((int)(400 - size.X / 2) - 10, 4, (int)size.X + 20, (int)size.Y + 4);
                spriteBatch.Draw(fadeTexture, back, Color.White);
                spriteBatch.DrawString(Fonts.HeaderFont, ActionText, new Vector2(back.X + 10, back.Y + 2), Color.White);
            }

            spriteBatch.End();
        }

        /// <summary>
        /// Draws one member's panel: the portrait (greyed out while dead) on the left, the name
        /// and the HP and MP bars with their numbers on the right.
        /// </summary>
        private void DrawPlayer(SpriteBatch spriteBatch, Player player, Rectangle panel)
        {
            // in combat the fight's own status of the member
            Combatant combatant = FindCombatant(player);
            CurrentStatus status = combatant != null ? combatant.CurrentStatus : player.CurrentStatus;
            bool dead = status == null || status["CHP"] <= 0;

            // portrait
            Texture2D portrait = dead && player.UnselectablePortraitTexture != null ? player.UnselectablePortraitTexture : player.ActivePortraitTexture;
            int portraitWidth = 0;
            if (portrait != null)
            {
                portraitWidth = (int)(portrait.Width * portraitScale);
                int portraitHeight = (int)(portrait.Height * portraitScale);
                spriteBatch.Draw(portrait, new Rectangle(panel.X + 4, panel.Y + (panel.Height - portraitHeight) / 2, portraitWidth, portraitHeight), Color.White);
            }

            // name
            int textX = panel.X + portraitWidth + 10;
            int textWidth = panel.Right - 6 - textX;
            Fonts.DrawString(spriteBatch, Fonts.ButtonNamesFont, player.Name, new Vector2(textX, panel.Y + 2), textWidth, Color.White);

            if (status == null)
            {
                return;
            }

            // HP and MP
            DrawBar(spriteBatch, "HP", status["CHP"], status["MHP"], hpColor, new Rectangle(textX, panel.Y + 39, textWidth, barHeight));
            DrawBar(spriteBatch, "MP", status["CMP"], status["MMP"], mpColor, new Rectangle(textX, panel.Y + 67, textWidth, barHeight));
        }

        /// <summary>
        /// Draws a bar filled to current / maximum, with "HP 12/30" above it.
        /// </summary>
        private void DrawBar(SpriteBatch spriteBatch, string label, int current, int maximum, Color color, Rectangle bounds)
        {
            current = Math.Max(0, Math.Min(current, maximum));
            string text = label + " " + current + "/" + maximum;
            Fonts.DrawString(spriteBatch, Fonts.DescriptionFont, text, new Vector2(bounds.X, bounds.Y - 17), bounds.Width, Color.White);

            spriteBatch.Draw(blankTexture, bounds, barBackgroundColor);
            if (maximum > 0)
            {
                spriteBatch.Draw(blankTexture, new Rectangle(bounds.X, bounds.Y, bounds.Width * current / maximum, bounds.Height), color);
            }
        }

        #endregion
    }
}
