using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// The screen that runs a game session: the map, combat and hud. It starts a new session or
    /// loads a saved one when its content loads, updates the session while it has the focus, and
    /// owns the touch boxes of the movement arrows and of the hud's portraits.
    /// </summary>
    class GameplayScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// The most party members the hud has portrait boxes for.
        /// </summary>
        private const int maximumPortraits = 6;

        /// <summary>
        /// What the session starts from: a new game's description, a local save, or a save's bytes
        /// (the cloud's). Exactly one is set.
        /// </summary>
        private GameStartDescription gameStartDescription;
        private SaveGameDescription saveGameDescription;
        private byte[] saveGameData;

        /// <summary>
        /// The touch boxes of the party's portraits on the hud, by party index.
        /// </summary>
        private readonly List<InputBox> portraitBoxes = new List<InputBox>();

        /// <summary>
        /// The party size the portrait boxes were last placed for.
        /// </summary>
        private int portraitCount = -1;

        /// <summary>
        /// Whether this screen has asked for the ad banner.
        /// </summary>
        private bool adRequested;

        #endregion

        #region Initialization

        /// <summary>
        /// Creates the screen for a new game.
        /// </summary>
        public GameplayScreen(GameStartDescription gameStartDescription)
            : this()
        {
            if (gameStartDescription == null)
            {
                throw new ArgumentNullException("gameStartDescription");
            }
            this.gameStartDescription = gameStartDescription;
        }

        /// <summary>
        /// Creates the screen for a game saved on this device (a slot or the autosave).
        /// </summary>
        public GameplayScreen(SaveGameDescription saveGameDescription)
            : this()
        {
            if (saveGameDescription == null)
            {
                throw new ArgumentNullException("saveGameDescription");
            }
            this.saveGameDescription = saveGameDescription;
        }

        /// <summary>
        /// Creates the screen for a saved game given as its bytes (a cloud save).
        /// </summary>
        public GameplayScreen(byte[] saveGameData)
            : this()
        {
            if (saveGameData == null)
            {
                throw new ArgumentNullException("saveGameData");
            }
            this.saveGameData = saveGameData;
        }

        /// <summary>
        /// Adds the touch boxes: the movement arrows, then one per hud portrait.
        /// </summary>
        private GameplayScreen()
        {
            AddInputBox(new List<InputBox>(TileEngine.MovementArrowBoxes));

            for (int i = 0; i < maximumPortraits; i++)
            {
                portraitBoxes.Add(new InputBox());
            }
            AddInputBox(portraitBoxes);
        }

        #endregion

        #region Input Boxes

        /// <summary>
        /// Places the movement and hud touch boxes, after the control mode or the party changed.
        /// </summary>
        public void UpdateInputBoxes()
        {
            // the arrows, or none for the joystick
            TileEngine.UpdateArrowBoxes();

            // a box over each member's panel
            int count = Session.Party != null ? Session.Party.Players.Count : 0;
            for (int i = 0; i < portraitBoxes.Count; i++)
            {
                portraitBoxes[i].bounds = i < count ? Hud.GetPanelBounds(i, count) : new Rectangle(-100, -100, 0, 0);
            }
            portraitCount = count;
        }

        #endregion

        #region GameScreen Overrides

        /// <summary>
        /// Starts or loads the session.
        /// </summary>
        public override void LoadContent()
        {
            // floors generated for an earlier session are not this one's
            MapGeneratorManager.RemoveGeneratedMaps();

            if (gameStartDescription != null)
            {
                Session.StartNewSession(gameStartDescription, ScreenManager, this);
            }
            else if (saveGameDescription != null)
            {
                IsolatedStorageFile isolatedStore = InfiniteCaveGame.GetIsolatedStorage();
                using (Stream stream = isolatedStore.OpenFile(saveGameDescription.FileName, FileMode.Open))
                {
                    Session.LoadSession(stream, ScreenManager, this);
                }
            }
            else
            {
                using (Stream stream = new MemoryStream(saveGameData))
                {
                    Session.LoadSession(stream, ScreenManager, this);
                }
            }

            // a save that could not be read ends the session, back at the main menu with a message
            if (!Session.singleton.loadedSuccessfully)
            {
                Session.EndSession();
                ScreenManager.AddScreen(new MainMenuScreen());
                ScreenManager.AddScreen(new MessageBoxScreen("Alert", "The saved game could not be loaded.", "OK"));
                return;
            }

            UpdateInputBoxes();

            base.LoadContent();
        }

        /// <summary>
        /// Opens the main menu on request (Back does too outside combat, where combat uses it);
        /// tapping a portrait opens that member's statistics.
        /// </summary>
        public override void HandleInput()
        {
            if (InputManager.IsActionTriggered(InputManager.Action.MainMenu) ||
                (!CombatEngine.IsActive && InputManager.IsActionTriggered(InputManager.Action.Back)))
            {
                ScreenManager.AddScreen(new MainMenuScreen());
                return;
            }

            // a portrait opens the member's statistics; in combat those of the fight, with its
            // status effects
            if (Session.Party != null)
            {
                for (int i = 0; i < portraitBoxes.Count && i < Session.Party.Players.Count; i++)
                {
                    if (portraitBoxes[i].IsTriggered())
                    {
                        Player player = Session.Party.Players[i];
                        Combatant combatant = Hud.FindCombatant(player);
                        ScreenManager.AddScreen(combatant != null ? new StatisticsScreen(combatant) : new StatisticsScreen(player));
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Updates the session while the screen has the focus; the screens over it (popups,
        /// menus) have the input then.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (!Session.IsActive || IsExiting)
            {
                return;
            }

            // the banner is asked for once ads are enabled: in trial mode past floor
            // InfiniteCaveGame.DeepestFloorBeforeAds, from the start or when CheckAd finds the
            // party has gone deeper; the banner's height then shrinks the game's area
            if (InfiniteCaveGame.AdEnabled && !adRequested)
            {
                InfiniteCaveGame.ShowAd();
                adRequested = true;
            }

            // a recruited member gets a portrait box
            if (Session.Party != null && Session.Party.Players.Count != portraitCount)
            {
                UpdateInputBoxes();
            }

            if (!otherScreenHasFocus)
            {
                Session.Update(gameTime);
            }
        }

        /// <summary>
        /// Draws the session.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            Session.Draw(gameTime);
        }

        #endregion
    }
}
