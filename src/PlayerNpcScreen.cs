using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Dialogue with a player character on the map who can join the party. Accepting adds a
    /// fresh copy of the character to the party (with the equipment a new game's players start
    /// with) and takes the character off the map.
    /// </summary>
    class PlayerNpcScreen : NpcScreen<Player>
    {
        #region Fields

        private InputBox declineBox;
        private InputBox joinBox;

        private readonly Vector2 declinePosition = new Vector2(50, 437);
        private readonly Vector2 joinPosition = new Vector2(669, 437);
        private readonly Vector2 portraitPosition = new Vector2(100, 130);
        private readonly Vector2 textPosition = new Vector2(230, 140);

        /// <summary>
        /// Width the text is wrapped to, right of the portrait.
        /// </summary>
        private const int textWidth = 460;

        private const string declineText = "Decline";
        private const string joinText = "Join";

        #endregion

        #region Initialization

        /// <summary>
        /// Creates the dialogue for a player character's map entry.
        /// </summary>
        public PlayerNpcScreen(MapEntry<Player> mapEntry)
            : base(mapEntry)
        {
            Player player = mapEntry.Content;
            string className = player.CharacterClass != null ? player.CharacterClass.Name : "adventurer";
            DialogueText = player.Name + ": I am a " + className.ToLowerInvariant() +
                ", and the cave is no place to go alone. Will you take me into your party?";

            declineBox = new InputBox();
            joinBox = new InputBox();
            AddInputBox(declineBox);
            AddInputBox(joinBox);
        }

        #endregion

        #region Recruiting

        /// <summary>
        /// Adds a fresh copy of the character to the party, equips its starting equipment as a
        /// new game does, and removes the character from the map. Returns the new party member.
        /// </summary>
        public Player Recruit()
        {
            Party party = Session.Party;
            Player player = party.AddPlayer(mapEntry.Content, Session.Random.Next());
            foreach (string contentName in player.InitialEquipmentContentNames)
            {
                player.Equip((Equipment)GearGenerator.GenerateGear(contentName, 1, Session.Random.Next()));
            }
            Session.RecalculateStats();
            Session.RemovePlayerNpc(mapEntry);
            return player;
        }

        #endregion

        #region GameScreen Overrides

        /// <summary>
        /// Loads the dialogue textures.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();
            SetButtonBounds(declineBox, declinePosition);
            SetButtonBounds(joinBox, joinPosition);
        }

        /// <summary>
        /// Recruits the character or closes the dialogue.
        /// </summary>
        public override void HandleInput()
        {
            if (declineBox.IsTriggered() || InputManager.IsActionTriggered(InputManager.Action.Back))
            {
                ExitScreen();
            }
            else if (joinBox.IsTriggered() || InputManager.IsActionTriggered(InputManager.Action.Ok))
            {
                Recruit();
                AudioManager.PlayCue("Continue");
                ExitScreen();
            }
        }

        /// <summary>
        /// Draws the character's portrait, dialogue and buttons.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // The name on the plank, the portrait and the words beside it.
            SpriteBatch spriteBatch = BeginDialogue();

            Texture2D portrait = mapEntry.Content.ActivePortraitTexture;
            if (portrait != null)
            {
                spriteBatch.Draw(portrait, portraitPosition, Color.White);
            }

            Vector2 linePosition = textPosition;
            foreach (string line in Fonts.BreakTextIntoList(DialogueText, Fonts.DescriptionFont, textWidth))
            {
                spriteBatch.DrawString(Fonts.DescriptionFont, line, linePosition, Fonts.DescriptionColor);
                linePosition.Y += Fonts.DescriptionFont.LineSpacing + 4;
            }

            // The buttons show only while the dialogue has the focus.
            if (IsActive)
            {
                DrawButton(spriteBatch, declineText, declinePosition);
                DrawButton(spriteBatch, joinText, joinPosition);
            }

            spriteBatch.End();
        }

        #endregion
    }
}
