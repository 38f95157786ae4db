using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Picks the party member(s) a skill is used on outside combat and applies it.
    /// </summary>
    class PlayerSelectionScreen : GameScreen
    {
        #region Fields

        private Skill skill;
        private Combatant user;

        /// <summary>
        /// The item whose skill is used (it is used up), or null for a skill of the user's.
        /// </summary>
        private Item item;

        private static readonly Random random = new Random();

        private Texture2D backgroundTexture;
        private Texture2D fadeTexture;
        private Texture2D plankTexture;
        private Texture2D buttonTexture;
        private Texture2D highlightTexture;

        private readonly List<InputBox> memberBoxes = new List<InputBox>();
        private InputBox backBox;
        private InputBox selectBox;

        private int selectedIndex;

        #endregion

        #region Layout

        private readonly Vector2 firstRowPosition = new Vector2(110, 130);
        private const int rowHeight = 60;
        private const int rowWidth = 580;
        private const int maximumRows = 5;
        private readonly Vector2 backButtonPosition = new Vector2(50, 437);
        private readonly Vector2 selectButtonPosition = new Vector2(669, 437);

        #endregion

        #region Initialization

        /// <summary>
        /// Creates the screen for a skill and the combatant using it.
        /// </summary>
        public PlayerSelectionScreen(Skill skill, Combatant user)
        {
            this.skill = skill;
            this.user = user;
            IsPopup = true;

            for (int i = 0; i < maximumRows; i++)
            {
                memberBoxes.Add(new InputBox(firstRowPosition.X, firstRowPosition.Y + i * rowHeight, rowWidth, rowHeight));
            }
            AddInputBox(memberBoxes);
            backBox = new InputBox();
            selectBox = new InputBox();
            AddInputBox(backBox);
            AddInputBox(selectBox);
        }

        /// <summary>
        /// Creates the screen for using an item from the inventory; the member it is used on is
        /// also its user, and the item is used up.
        /// </summary>
        public PlayerSelectionScreen(Item item)
            : this(item.ItemSkill, null)
        {
            this.item = item;
        }

        #endregion

        #region Using the skill

        /// <summary>
        /// Whether the skill can be used by its user (the target for an item) on the target now.
        /// </summary>
        public bool CanTarget(Combatant target)
        {
            Combatant skillUser = user ?? target;
            if (item == null && !Session.Party.IsSkillUsable(skillUser, skill))
            {
                return false;
            }
            StatCalculator calculator = Session.Party.partyCalculator;
            UseOwnStatus(skillUser);
            UseOwnStatus(target);
            calculator.CurrentCombatant = skillUser;
            // each target criterion must hold for the member ("$target" names it, as in combat)
            string name = "c" + calculator.Combatants.IndexOf(target);
            foreach (string criterion in skill.GetMainActive().TargetTypes)
            {
                if (Calculator.EvaluateExpression(criterion.Replace("$target", name), calculator) == 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Uses the skill (or the item) on the target: the skill's script runs at once on the
        /// members' own status, paying its cost; a used item leaves the inventory.
        /// </summary>
        public void UseOn(Combatant target)
        {
            Combatant skillUser = user ?? target;
            UseOwnStatus(skillUser);
            UseOwnStatus(target);

            // the chosen member fills every target the skill asks for
            CombatSkill combatSkill = item != null ? new CombatSkill(item) : new CombatSkill(skill);
            combatSkill.User = skillUser;
            while (!combatSkill.FinishedTargets())
            {
                combatSkill.NextTarget(target);
            }

            // not animated: the deltas go straight to the characters' status
            SkillCalculator.CalculateSkill(new List<BattleEffect>(), combatSkill, Session.Party.partyCalculator,
                new List<ReactiveEffect>(), new List<BattleEffect>(), false, random.Next());

            if (item != null)
            {
                Session.Party.RemoveFromInventory(item, 1);
            }
            Session.RecalculateStats();
        }

        /// <summary>
        /// Outside combat a party combatant reads and writes its player's own status.
        /// </summary>
        private static void UseOwnStatus(Combatant combatant)
        {
            if (combatant.Character.CurrentStatus != null)
            {
                combatant.CurrentStatus = combatant.Character.CurrentStatus;
            }
        }

        #endregion

        #region GameScreen Overrides

        /// <summary>
        /// Loads the selection textures.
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
        /// Chooses the target and applies the skill, or closes the screen.
        /// </summary>
        public override void HandleInput()
        {
            if (backBox.IsTriggered() || InputManager.IsActionTriggered(InputManager.Action.Back))
            {
                ExitScreen();
                return;
            }

            int count = Math.Min(maximumRows, Session.Party.Combatants.Count);
            bool chosen = false;
            for (int i = 0; i < count; i++)
            {
                if (memberBoxes[i].IsTriggered())
                {
                    selectedIndex = i;
                    chosen = true;
                }
                else if (memberBoxes[i].IsDown() || memberBoxes[i].IsHover())
                {
                    selectedIndex = i;
                }
            }
            if (chosen || selectBox.IsTriggered() || InputManager.IsActionTriggered(InputManager.Action.Ok))
            {
                Combatant target = Session.Party.Combatants[selectedIndex];
                if (CanTarget(target))
                {
                    // used once; the screen below shows the new status
                    UseOn(target);
                    ExitScreen();
                }
            }
            else if (InputManager.IsActionTriggered(InputManager.Action.CursorUp))
            {
                selectedIndex = (selectedIndex + count - 1) % count;
            }
            else if (InputManager.IsActionTriggered(InputManager.Action.CursorDown))
            {
                selectedIndex = (selectedIndex + 1) % count;
            }
        }

        /// <summary>
        /// Draws the party members and buttons.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.GetAndBeginSpriteBatchNoScale(SpriteSortMode.Deferred, null);
            Rectangle display = InfiniteCaveGame.DISPLAY_RECTANGLE;

            // background, plank and the skill or item as title
            spriteBatch.Draw(fadeTexture, display, Color.White);
            spriteBatch.Draw(backgroundTexture, display, Color.White);
            spriteBatch.Draw(plankTexture, new Vector2((display.Width - plankTexture.Width) / 2, 38), Color.White);
            string title = item != null ? item.Name : skill.Name;
            spriteBatch.DrawString(Fonts.HeaderFont, title,
                new Vector2((display.Width - Fonts.HeaderFont.MeasureString(title).X) / 2, 53), Fonts.TitleColor);

            // one row per member: portrait, name, HP and MP; members it can't be used on are greyed
            int count = Math.Min(maximumRows, Session.Party.Combatants.Count);
            for (int i = 0; i < count; i++)
            {
                Player player = Session.Party.Players[i];
                Vector2 position = new Vector2(firstRowPosition.X, firstRowPosition.Y + i * rowHeight);
                bool isSelected = i == selectedIndex;
                if (isSelected)
                {
                    spriteBatch.Draw(highlightTexture, new Rectangle((int)position.X, (int)position.Y, rowWidth, rowHeight - 5), Color.White);
                }
                bool usable = CanTarget(Session.Party.Combatants[i]);
                Color color = !usable ? Fonts.RestrictionColor : isSelected ? Fonts.HighlightColor : Fonts.DisplayColor;
                if (player.ActivePortraitTexture != null)
                {
                    spriteBatch.Draw(player.ActivePortraitTexture, new Rectangle((int)position.X + 5, (int)position.Y + 2, 34, 51), Color.White);
                }
                spriteBatch.DrawString(Fonts.GearInfoFont, player.Name, position + new Vector2(50, 15), color);
                string status = "HP " + player.CurrentStatus["CHP"] + "/" + player.CurrentStatus["MHP"];
                status += player.CharacterClass.MagicUser
                    ? "   MP " + player.CurrentStatus["CMP"] + "/" + player.CurrentStatus["MMP"]
                    : "   EN " + player.CurrentStatus["CEN"] + "/" + player.CurrentStatus["MEN"];
                spriteBatch.DrawString(Fonts.GearInfoFont, status, position + new Vector2(290, 15), color);
            }

            if (IsActive)
            {
                spriteBatch.Draw(buttonTexture, backButtonPosition, Color.White);
                Fonts.DrawCenteredText(spriteBatch, Fonts.ButtonNamesFont, "Back", backButtonPosition, buttonTexture.Bounds);
                spriteBatch.Draw(buttonTexture, selectButtonPosition, Color.White);
                Fonts.DrawCenteredText(spriteBatch, Fonts.ButtonNamesFont, item != null ? "Use" : "Cast", selectButtonPosition, buttonTexture.Bounds);
            }

            spriteBatch.End();
        }

        #endregion
    }
}
