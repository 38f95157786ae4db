/*
 * Shows a scrollable page of gameplay hints. The constructor splits one long string into display
 * lines and registers three input boxes. LoadContent loads the textures, lays out the title and
 * gives those boxes their bounds. HandleInput moves a window of at most eight lines through the
 * list, and Draw renders that window. startIndex, the first visible line, is the state HandleInput
 * and Draw share, and the boxes only have bounds once LoadContent has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace InfiniteCave
{
	class HelpScreen : GameScreen
	{
		#region fields
		/// <summary>
		/// Every hint comes from this one string, which is passed whole to Fonts.BreakTextIntoList
		/// in the constructor, so edits here change the number of display lines and therefore the
		/// scroll range.
		/// </summary>
		String helpText = "Some helpful hints for your journey: " +
			"\n Enemies in each floor are leveled according to the size or length of the last floor. The level of the current floor can be seen by going to a shop (the maximum level) or through treasure chests (the minimum level.)" +
			" \n The portal next to the entrance of the cave will take you to the deepest floor you have teleported from." + 
			" \n Weapons and armor are newly generated in the shops whenever a new floor is reached. " +
			"\n " +
			"\n Primary stats - " +
			"\n Health: How many damage the character can take before being slain at 0. Regenerated over time by their health regeneration stat. " +
			"\n Mana: Used by mages and shamans to cast magic. Regenerated over time by their mana regeneration stat. " +
			"\n Energy: Spent by knights or warriors to use skills. Starts at 0 at the beginning of each battle. Knights increase energy by hitting enemies or by using Charge. Warriors gain energy by consecutively hitting enemies. Some items increase starting energy. " +
			"\n Strength: How strong the character's physical attacks are. Having twice as much strength doubles damage. " +
			"\n Stamina: Increases physical resistance and health regeneration. " +
			"\n Speed: How often a character has a turn. Doubling speed allows a character to move twice in the same amount of time. " +
			"\n Dexterity: Influences accuracy and evasion. " +
			"\n Luck: Increases critical chance and immunity. " +
			"\n Intellect: How strong the character's spells are. Having twice as much intellect doubles spell strength (with the exception of reduced power spells which only increase by about 1.4 times) " +
			"\n Spirit: Increases magical resistance and mana regeneration. " +
			"\n " +
			"\n Secondary stats - " +
			"\n Health Regeneration: Regenerates 1/3 of this in health per turn. " +
			"\n Mana Regeneration: Regenerates 1/3 of this in mana per turn. " +
			"\n Accuracy: Influences how often a character's physical attack connect. " +
			"\n Evasion: Influences how often enemy's physical attack connect. " +
			"\n Critical Chance: Determines how often character deals a critical hit. " +
			"\n Critical Damage: Determines how much damage a critical hit. " +
			"\n Immunity: Determines chance of a character not getting critically hit and resisting a debuff. " +
			"\n " +
			"\n Weapon Power: Used with strength to determine hit damage. Doubling weapon power doubles damage. " +
			"\n Physical Armor: Increases physical resistance. " +
			"\n Magical Armor: Increases magical resistance. " +
			"\n " +
			"\n Resistances: Defense against certain types of attacks. Doubling resistance halves attack damage - " +
			"\n Damage: Increases defense against all attacks except pure damage. " +
			"\n Physical: Increases defense against weapon attacks and some spells. " +
			"\n Magical: Increases defense against magical attacks. " +
			"\n Slash: Increases defense against most swords. " +
			"\n Pierce: Increases defense against some swords. " +
			"\n Blunt: Increases defense against clubs and staves. " +
			"\n Fire: Increases defense against fire spells. " +
			"\n Water: Increases defense against water spells. " +
			"\n Earth: Increases defense against earth spells. " +
			"\n Air: Increases defense against air spells. " +
			"\n Light: Increases defense against light spells. " +
			"\n Dark: Increases defense against dark spells. " +
			"\n " +
			"\n Debuffs: Various negative effects that can be inflicted on a combatant for a duration. Current buffs and debuffs can be viewed by tapping a character's portrait during combat and going to the effects screen. Can be cured by items, skills or death. " +
			"\n Basic Debuffs: Debuffs that can be caused by a variaty of skills - " +
			"\n Poison: Character loses 1/5 of maximum health per turn. " +
			"\n Confusion: Character cannot be controlled and will act randomly. " +
			"\n Berserk: Character cannot be controlled and must attack enemies. Base strength increased by 50%. " +
			"\n Slow: Total speed reduced by 40%. " +
			"\n Stop: Total speed reduced to 0%. Evasion reduced to 0. " +
			"\n Silence: Character cannot use skills. " +
			"\n Pacifist: Character cannot take offensive action. " +
			"\n Paralyze: Character cannot take any fast movements - limits the use of certain skills. Evasion reduced to 0. " +
			"\n Apathy: Character has a half chance of not taking any action on turn. " +
			"\n Sleep: Character will not take any action. Evasion reduced to 0. Will dispel on taking damage. " +
			"\n Curse: Incoming damage increased by 50%. " +
			"\n Blind: Accuracy reduced by 3/4ths.";
		/// <summary>
		/// Display lines produced once in the constructor; Draw and HandleInput both index into
		/// this list, and it is not rebuilt afterwards.
		/// </summary>
		List<String> textLines;

		Texture2D backgroundTexture;
		Texture2D plankTexture;
		Vector2 plankPosition;
		Vector2 titlePosition;

		readonly Vector2 scrollUpPosition = new Vector2(613, 133);
		readonly Vector2 scrollDownPosition = new Vector2(612, 307);
		Texture2D scrollUpTexture;
		Texture2D scrollDownTexture;

		readonly Vector2 linePosition = new Vector2(125, 380);
		Texture2D lineBorderTexture;

		readonly Vector2 backPosition = new Vector2(141, 408);
		Texture2D buttonTexture;

		int startIndex = 0;
		const int maxLineDisplay = 8;
		#endregion

		#region input objects
		InputBox backBox;

		InputBox scrollUpBox;
		InputBox scrollDownBox;
		#endregion

		#region constructor
		public HelpScreen()
		{
			// The split happens once here, using Fonts.DescriptionFont, the same font Draw uses
			// for these lines, so each stored line is drawn in the font it was broken with.
			textLines = Fonts.BreakTextIntoList(helpText, Fonts.DescriptionFont, 445);

			backBox = new InputBox();
			scrollUpBox = new InputBox();
			scrollDownBox = new InputBox();

			// The boxes are registered with the base screen here, but they have no bounds until
			// LoadContent calls SetBounds.
			AddInputBox(backBox);
			AddInputBox(scrollUpBox);
			AddInputBox(scrollDownBox);
		}
		#endregion

		#region public override void LoadContent()

		/// <summary>
		/// Pre-loads content
		/// </summary>
		public override void LoadContent()
		{
			base.LoadContent();
			ContentManager content = ScreenManager.Game.Content;
			backgroundTexture = content.Load<Texture2D>("Textures\\MainMenu\\MainMenu");
			plankTexture = content.Load<Texture2D>("Textures\\MainMenu\\MainMenuPlank03");
			buttonTexture = content.Load<Texture2D>("Textures\\Buttons\\PhoneButton");

			scrollUpTexture = content.Load<Texture2D>("Textures\\GameScreens\\ScrollUp");
			scrollDownTexture = content.Load<Texture2D>("Textures\\GameScreens\\ScrollDown");

			lineBorderTexture = content.Load<Texture2D>("Textures\\GameScreens\\LineBorder");

			// Centres the plank horizontally against the background width using integer division,
			// so odd halves are dropped; for example, widths of 800 and 501 give 400 - 250 = 150.
			plankPosition.X = backgroundTexture.Width / 2 - plankTexture.Width / 2;
			plankPosition.Y = 53;

			titlePosition.X = plankPosition.X + (plankTexture.Width - (Fonts.HeaderFont.MeasureString("Help")).X) / 2;
			// Centres the title vertically using 5/4 of the header text height. The cast comes
			// before the /2, so the halving is integer division: a 100-pixel plank and 40-pixel
			// text give (int)(100 - 50) / 2 = 25.
			titlePosition.Y = plankPosition.Y + ((int)(plankTexture.Height - (Fonts.HeaderFont.MeasureString("Help").Y * 5.0f / 4.0f)) / 2);

			// Bounds come from the loaded texture sizes at fixed positions, so these calls must
			// follow the texture loads above.
			backBox.SetBounds(buttonTexture, backPosition);

			scrollUpBox.SetBounds(scrollUpTexture, scrollUpPosition);
			scrollDownBox.SetBounds(scrollDownTexture, scrollDownPosition);
		}
		#endregion

		#region public override void HandleInput()
		public override void HandleInput()
		{
			// Back is checked first and the rest is an else-if chain, so one call handles at most
			// one action; after ExitScreen the method returns at once, so no scroll is applied on
			// the same pass.
			if (backBox.IsTriggered() || InputManager.IsActionTriggered(InputManager.Action.Back))
			{
				ExitScreen();
				return;
			}

			else if (scrollDownBox.IsTriggered() || InputManager.IsActionTriggered(InputManager.Action.CursorDown))
			{
				if (startIndex + maxLineDisplay < textLines.Count)
				{
					startIndex++;
				}
			}

			else if (scrollUpBox.IsTriggered() || InputManager.IsActionTriggered(InputManager.Action.CursorUp))
			{
				// Stops at the top; each trigger moves the window by one line.
				if (startIndex > 0)
				{
					startIndex--;
				}
			}
		}
		#endregion

		#region public override void Draw(GameTime gameTime)
		public override void Draw(GameTime gameTime)
		{
			SpriteBatch spriteBatch = ScreenManager.GetAndBeginSpriteBatchNoScale();
			spriteBatch.Draw(backgroundTexture, Vector2.Zero, Color.White);
			spriteBatch.Draw(plankTexture, plankPosition, Color.White);

			spriteBatch.Draw(buttonTexture, backPosition, Color.White);
			Vector2 textPosition = Fonts.GetCenterPositionInButton(Fonts.ButtonNamesFont, "Back", backPosition, buttonTexture.Bounds);
			spriteBatch.DrawString(Fonts.ButtonNamesFont, "Back", textPosition, Color.White);

			spriteBatch.Draw(lineBorderTexture, linePosition, Color.White);

			spriteBatch.Draw(scrollUpTexture, scrollUpPosition, Color.White);
			spriteBatch.Draw(scrollDownTexture, scrollDownPosition, Color.White);
			
			spriteBatch.DrawString(Fonts.HeaderFont, "Help", titlePosition, Fonts.TitleColor);

			// Draws up to maxLineDisplay lines starting at startIndex; the second condition ends
			// the loop early when fewer lines remain, so it never reads past the end of the list.
			for (int i = 0; (i < maxLineDisplay) && (textLines.Count > startIndex + i); i++)
			{
				// Rows start at y = 133 and step by LineSpacing + 7; with a 20-pixel line spacing,
				// the eighth row (i = 7) sits at 133 + 27 * 7 = 322.
				spriteBatch.DrawString(Fonts.DescriptionFont, textLines[startIndex + i],
					new Vector2(150, 133 + ((Fonts.DescriptionFont.LineSpacing + 7) * i)), Color.Black);
			}
			spriteBatch.End();
		}
		#endregion

	}
}
