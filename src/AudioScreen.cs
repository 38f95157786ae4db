/*
 * Builds the audio options menu: three plank entries toggle sounds, toggle music and show the
 * master volume, while separate arrow boxes step the volume between 0 and 11, with Select and Back
 * buttons along the bottom. The constructor creates the entries and input boxes with provisional
 * bounds. LoadContent must run before input or drawing, because it loads the textures, lays
 * everything out relative to the centred background and gives every box its real bounds. Each
 * change to AudioManager is followed by rebuilding the affected entry's label and description from
 * the new state, and Draw renders the layers back to front.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace InfiniteCave
{
    class AudioScreen : MenuScreen
    {
        #region Variables

        Texture2D backgroundTexture;
        Vector2 backgroundPosition;

        Texture2D descriptionAreaTexture;
        Vector2 descriptionAreaPosition;
        /// <summary>
        /// Left edge and top of the description line; Draw shifts it right to centre the text
        /// inside the description area.
        /// </summary>
        Vector2 descriptionAreaTextPosition;
        Texture2D iconTexture;
        Vector2 iconPosition;

        Texture2D phoneButton;
        Vector2 backPosition;
        InputBox backBox;
        Vector2 selectPosition;
        InputBox selectBox;

        Texture2D volumeDownTexture;
        Vector2 volumeDownPosition;
        InputBox volumeDownBox;
        Texture2D volumeUpTexture;
        Vector2 volumeUpPosition;
        InputBox volumeUpBox;

        Texture2D plankTexture1;
        Texture2D plankTexture2;
        Texture2D plankTexture3;

        /// <summary>
        /// Kept as fields so the handlers and HandleInput can rewrite their text after the audio
        /// state changes.
        /// </summary>
        MenuEntry soundsMenuEntry;
        MenuEntry musicMenuEntry;
        MenuEntry volumeMenuEntry;

        #endregion

        #region Constructors

        public AudioScreen()
        {
            soundsMenuEntry = new MenuEntry(SoundsButtonString());
            // Only X counts here; LoadContent replaces Y once the plank texture heights are known.
            soundsMenuEntry.Position = new Vector2(456, 0);
            soundsMenuEntry.Description = SoundsDescriptionString();
            soundsMenuEntry.Font = Fonts.HeaderFont;

            soundsMenuEntry.Selected += SoundsMenuEntrySelected;
            soundsMenuEntry.PlaySoundAfter = true;
            MenuEntries.Add(soundsMenuEntry);
            // These bounds are provisional, since Y is still 0 and no texture is set. LoadContent
            // pairs InputBoxes[i] with MenuEntries[i] and recomputes them, so menu boxes must be
            // added in the same order as the entries.
            AddMenuBox(new InputBox(soundsMenuEntry.GetBounds()));

            musicMenuEntry = new MenuEntry(MusicButtonString());
            musicMenuEntry.Description = MusicDescriptionString();
            musicMenuEntry.Font = Fonts.HeaderFont;
            musicMenuEntry.Position = new Vector2(447, 0);

            musicMenuEntry.Selected += MusicMenuEntrySelected;
            MenuEntries.Add(musicMenuEntry);
            AddMenuBox(new InputBox(musicMenuEntry.GetBounds()));

            volumeMenuEntry = new MenuEntry(VolumeButtonString());
            volumeMenuEntry.Description = VolumeDescriptionString();
            volumeMenuEntry.Font = Fonts.HeaderFont;
            volumeMenuEntry.Position = new Vector2(450, 0);

            volumeMenuEntry.Selected += VolumeMenuEntrySelected;
            volumeMenuEntry.Scalar = .9f;
            MenuEntries.Add(volumeMenuEntry);
            AddMenuBox(new InputBox(volumeMenuEntry.GetBounds()));

            // Created without bounds; LoadContent sizes them from the loaded button and arrow
            // textures.
            backBox = new InputBox();
            selectBox = new InputBox();

            volumeDownBox = new InputBox();
            volumeUpBox = new InputBox();

            AddInputBox(backBox);
            AddInputBox(selectBox);
            AddInputBox(volumeDownBox);
            AddInputBox(volumeUpBox);
        }

        #endregion

        #region Content

        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            backgroundTexture = content.Load<Texture2D>(@"Textures\MainMenu\MainMenu");

            descriptionAreaTexture = content.Load<Texture2D>(@"Textures\MainMenu\MainMenuInfoSpace");
            iconTexture = content.Load<Texture2D>(@"Textures\MainMenu\GameLogo");

            plankTexture1 = content.Load<Texture2D>("Textures\\MainMenu\\MainMenuPlank");
            plankTexture2 = content.Load<Texture2D>("Textures\\MainMenu\\MainMenuPlank02");
            plankTexture3 = content.Load<Texture2D>("Textures\\MainMenu\\MainMenuPlank03");

            phoneButton = content.Load<Texture2D>("Textures\\Buttons\\PhoneButton");
            volumeDownTexture = content.Load<Texture2D>("Textures\\Buttons\\QuantityArrowLeft");
            volumeUpTexture = content.Load<Texture2D>("Textures\\Buttons\\QuantityArrowRight");

            Rectangle displayRectangle = InfiniteCaveGame.DISPLAY_RECTANGLE;

            // Centres the background with integer division: a 700-wide texture on an 800-wide
            // display gives X 50, and an odd difference is truncated.
            backgroundPosition = new Vector2(
                (displayRectangle.Width - backgroundTexture.Width) / 2, (displayRectangle.Height - backgroundTexture.Height) / 2
            );

            // Every later position is an offset from the background, so the whole layout follows
            // it if the display size changes.
            descriptionAreaPosition = backgroundPosition + new Vector2(100, 87);
            descriptionAreaTextPosition = backgroundPosition + new Vector2(100, 248);
            iconPosition = backgroundPosition + new Vector2(126, 53);

            backPosition = backgroundPosition + new Vector2(195, 387);
            selectPosition = backgroundPosition + new Vector2(530, 387);

            volumeDownPosition = backgroundPosition + new Vector2(460, 194);
            volumeUpPosition = backgroundPosition + new Vector2(610, 188);

            volumeDownBox.SetBounds(volumeDownTexture, volumeDownPosition);
            volumeUpBox.SetBounds(volumeUpTexture, volumeUpPosition);

            soundsMenuEntry.Texture = plankTexture1;
            musicMenuEntry.Texture = plankTexture2;
            volumeMenuEntry.Texture = plankTexture3;

            // Runs after the plank textures are assigned, because both the Y formula and GetBounds
            // depend on each entry's texture.
            for (int i = 0; i < MenuEntries.Count; i++)
            {
                // Stacks the entries upward from Y 181, each step being the entry's own texture
                // height less 7 so that planks overlap by 7 pixels. With three 60-high planks, i =
                // 2 sits at 181, i = 1 at 128 and i = 0 at 75.
                MenuEntries[i].Position = new Vector2(MenuEntries[i].Position.X, 181 - ((MenuEntries[i].Texture.Height - 7) * ((MenuEntries.Count - 1) - i)));
                InputBoxes[i].bounds = MenuEntries[i].GetBounds();
            }

            selectBox.SetBounds(phoneButton, selectPosition);
            backBox.SetBounds(phoneButton, backPosition);

            base.LoadContent();
        }

        #endregion

        #region Input

        public override void HandleInput()
        {
            // Assigned before base.HandleInput is called, so anything the base reads from it
            // reflects this frame's Select box.
            selectButtonActivated = selectBox.IsTriggered();
            base.HandleInput();

            // Back or the main-menu action closes the screen and skips volume changes for this
            // frame.
            if (backBox.IsTriggered() || InputManager.IsActionTriggered(InputManager.Action.MainMenu))
            {
                ExitScreen();
            }
            else
            {
                // The guard keeps the volume at or above 0; a press at 0 is ignored and the label
                // is left alone.
                if (volumeDownBox.IsTriggered() && AudioManager.Volume > 0)
                {
                    AudioManager.Volume--;
                    // The label and description are plain strings built from AudioManager, so they
                    // must be rebuilt after every change.
                    volumeMenuEntry.Text = VolumeButtonString();
                    volumeMenuEntry.Description = VolumeDescriptionString();
                }

                // The upper limit is 11. If both arrows fire in one frame, the two changes cancel
                // and the text is still refreshed.
                if (volumeUpBox.IsTriggered() && AudioManager.Volume < 11)
                {
                    AudioManager.Volume++;
                    volumeMenuEntry.Text = VolumeButtonString();
                    volumeMenuEntry.Description = VolumeDescriptionString();
                }
            }
        }

        #endregion

        #region Handle Menu Responses

        /// <summary>
        /// Event handler for when the change sound menu entry is selected.
        /// </summary>
        void SoundsMenuEntrySelected(object sender, EventArgs e)
        {
            // The toggle comes first so that the rebuilt strings read the new state.
            AudioManager.ToggleSounds();
            soundsMenuEntry.Text = SoundsButtonString();
            soundsMenuEntry.Description = SoundsDescriptionString();
        }

        string MusicButtonString()
        {
            // The label shows the current state, while the description offers the opposite action:
            // with music playing, the texts are "Music: On" and "Turn music off".
            return "Music: " + (AudioManager.PlayingMusic ? "On" : "Off");
        }

        string MusicDescriptionString()
        {
            return "Turn music " + (AudioManager.PlayingMusic ? "off" : "on");
        }

        string SoundsButtonString()
        {
            return "Sounds: " + (AudioManager.PlayingSounds ? "On" : "Off");
        }

        string SoundsDescriptionString()
        {
            return "Turn sounds " + (AudioManager.PlayingSounds ? "off" : "on");
        }

        string VolumeButtonString()
        {
            return "Volume: " + AudioManager.Volume;
        }

        string VolumeDescriptionString()
        {
            return "Current master volume";
        }

        /// <summary>
        /// Event handler for when the Music menu entry is selected.
        /// </summary>
        void MusicMenuEntrySelected(object sender, EventArgs e)
        {
            // The toggle comes before the text rebuild for the same reason as in the sounds
            // handler.
            AudioManager.ToggleMusic();
            musicMenuEntry.Text = MusicButtonString();
            musicMenuEntry.Description = MusicDescriptionString();
        }

        void VolumeMenuEntrySelected(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Event handler for when the Credits menu entry is selected.
        /// </summary>
        void CreditsMenuEntrySelected(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new CreditsScreen());
        }

        /// <summary>
        /// Event handler for when the Help menu entry is selected.
        /// </summary>
        void HelpMenuEntrySelected(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new HelpScreen());
        }

        /// <summary>
        /// Event handler for when the Website menu entry is selected.
        /// </summary>
        void WebsiteMenuEntrySelected(object sender, EventArgs e)
        {
            InfiniteCaveGame.OpenWebsite();
        }

        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            // Deferred sorting draws in call order, so each later call appears on top of the
            // earlier ones, starting with the background.
            SpriteBatch spriteBatch = ScreenManager.GetAndBeginSpriteBatchNoScale(SpriteSortMode.Deferred, null);
            spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);

            spriteBatch.Draw(descriptionAreaTexture, descriptionAreaPosition, Color.White);
            spriteBatch.Draw(iconTexture, iconPosition, Color.White);

            for (int i = 0; i < MenuEntries.Count; i++)
            {
                var menuEntry = MenuEntries[i];
                // No entry is highlighted while another screen is active above this one.
                bool isSelected = IsActive && i == selectedEntry;

                menuEntry.Draw(this, isSelected, gameTime);
            }

            MenuEntry selectedMenuEntry = SelectedMenuEntry;

            // Nothing is drawn when there is no selected entry or its description is empty.
            if (selectedMenuEntry != null && !string.IsNullOrEmpty(selectedMenuEntry.Description))
            {
                Vector2 descriptionSize = Fonts.DescriptionFont.MeasureString(selectedMenuEntry.Description);
                // Centres the text horizontally in the description area and floors the offset to a
                // whole pixel: a 500-wide area and 301-wide text give floor(99.5) = 99.
                Vector2 descriptionPosition = descriptionAreaTextPosition
                    + new Vector2((float)Math.Floor((descriptionAreaTexture.Width - descriptionSize.X) / 2), 0);

                spriteBatch.DrawString(
                    Fonts.DescriptionFont, selectedMenuEntry.Description, descriptionPosition, Color.White
                );
            }

            spriteBatch.Draw(volumeDownTexture, volumeDownPosition, Color.White);
            spriteBatch.Draw(volumeUpTexture, volumeUpPosition, Color.White);

            spriteBatch.Draw(phoneButton, selectPosition, Color.White);
            // Centres the label inside the phone button texture placed at selectPosition.
            Vector2 textPosition = Fonts.GetCenterPositionInButton(
                            Fonts.ButtonNamesFont, "Select", selectPosition, phoneButton.Bounds
                        );
            spriteBatch.DrawString(Fonts.ButtonNamesFont, "Select", textPosition, Color.White);

            spriteBatch.Draw(phoneButton, backPosition, Color.White);
            Vector2 backTextPosition = Fonts.GetCenterPositionInButton(
                            Fonts.ButtonNamesFont, "Back", backPosition, phoneButton.Bounds
                        );
            spriteBatch.DrawString(Fonts.ButtonNamesFont, "Back", backTextPosition, Color.White);

            // Ends the batch begun at the top of Draw; each begin needs a matching End before the
            // next one.
            spriteBatch.End();
        }

        #endregion
    }
}
