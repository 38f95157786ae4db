using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace InfiniteCave
{
	/// <summary>
	/// The loading screen coordinates transitions between the menu system and the
	/// game itself. Normally one screen will transition off at the same time as
	/// the next screen is transitioning on, but for larger transitions that can
	/// take a longer time to load their data, we want the menu system to be entirely
	/// gone before we start loading the game. This is done as follows:
	/// 
	/// - Tell all the existing screens to transition off.
	/// - Activate a loading screen, which will transition on at the same time.
	/// - The loading screen watches the state of the previous screens.
	/// - When it sees they have finished transitioning off, it activates the real
	///   next screen, which may take a long time to load its data. The loading
	///   screen will be the only thing displayed while this load is taking place.
	/// </summary>
	class LoadingScreen : GameScreen
	{
		#region fields

		/// <summary>
		/// When true, the logo and fade are drawn; when false, the screen stays invisible while it
		/// waits.
		/// </summary>
		bool loadingIsSlow;
		bool otherScreensAreGone;

		/// <summary>
		/// May contain nulls; these are skipped when the screens are added.
		/// </summary>
		GameScreen[] screensToLoad;
		Texture2D loadingTexture;
		Vector2 loadingPosition;
		Texture2D loadingBlackTexture;
		Rectangle loadingBlackTextureDestination;

		#endregion

		#region constructor
		/// <summary>
		/// The constructor is private: loading screens should
		/// be activated via the static Load method instead.
		/// </summary>
		private LoadingScreen(ScreenManager screenManager, bool loadingIsSlow,
							  GameScreen[] screensToLoad)
		{
			this.loadingIsSlow = loadingIsSlow;
			this.screensToLoad = screensToLoad;

			TransitionOnTime = TimeSpan.FromSeconds(0.5);
		}
		#endregion

		#region public static void Load(ScreenManager screenManager, bool loadingIsSlow, ...)
		/// <summary>
		/// Activates the loading screen.
		/// </summary>
		public static void Load(ScreenManager screenManager, bool loadingIsSlow,
								params GameScreen[] screensToLoad)
		{
			// Tell all the current screens to exit.
			foreach (GameScreen screen in screenManager.GetScreens())
				screen.ExitScreen();

			// Create and activate the loading screen.
			LoadingScreen loadingScreen = new LoadingScreen(screenManager,
															loadingIsSlow,
															screensToLoad);

			// The old screens are still transitioning off when this screen is added, which is why
			// Draw waits until it is the only screen left.
			screenManager.AddScreen(loadingScreen);
		}
		#endregion

		#region public override void LoadContent()

		/// <summary>
		/// Preloads content
		/// </summary>
		public override void LoadContent()
		{
			ContentManager content = ScreenManager.Game.Content;
			loadingTexture = content.Load<Texture2D>("Textures\\MainMenu\\GameLogo");
			loadingBlackTexture = content.Load<Texture2D>("Textures\\GameScreens\\FadeScreen2");
			
			Rectangle titleSafe = InfiniteCaveGame.DISPLAY_RECTANGLE;
			loadingBlackTextureDestination = new Rectangle(titleSafe.X, titleSafe.Y, titleSafe.Width, titleSafe.Height);

			// Centres the logo, floored to whole pixels so it is not drawn at half-pixel
			// positions.
			loadingPosition = new Vector2(titleSafe.X + (float)Math.Floor((titleSafe.Width - loadingTexture.Width) / 2.0f), titleSafe.Y + (float)Math.Floor((titleSafe.Height - loadingTexture.Height) / 2.0f));
			base.LoadContent();
		}
		#endregion

		#region public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)

		/// <summary>
		/// Updates the loading screen.
		/// </summary>
		public override void Update(GameTime gameTime, bool otherScreenHasFocus,
													   bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
			// If all the previous screens have finished transitioning
			// off, it is time to actually perform the load.
			if (otherScreensAreGone)
			{
				// Removing itself first means the loaded screens and any level-up screen are added
				// on top of a clean stack.
				ScreenManager.RemoveScreen(this);

				foreach(var item in screensToLoad)
				{
					if (item != null)
					{
						ScreenManager.AddScreen(item);
					}
				}
				// Clearing the array keeps the same screens from being added a second time.
				screensToLoad = new GameScreen[0];

				// Tell the game engine that we have finished a time consuming operation
				// and that the sync time between this and the game should not be factored
				// into the game simulation. 
				ScreenManager.Game.ResetElapsedTime();

				// There is no party on menu-only transitions, so the level-up check is skipped
				// then.
				if (Session.Party != null)
				{
					List<GameData.Player> playersLevelingUp = new List<GameData.Player>();
					foreach (GameData.Player player in Session.Party.Players)
					{
						// A player is offered a level-up when their level is more than one above
						// the number of recorded level choices plus one. For example, level 5 with
						// 3 recorded choices qualifies, since 3 + 1 < 5.
						if (player.LevelingOrder.Levels.Count + 1 < player.CharacterLevel)
						{
							playersLevelingUp.Add(player);
						}
					}
					if (playersLevelingUp.Count > 0)
					{
						// Added after the loaded screens so that it appears on top of them.
						ScreenManager.AddScreen(new LevelUpScreen(playersLevelingUp));
					}
				}
			}
		}
		#endregion

		#region public override void Draw(GameTime gameTime)
		/// <summary>
		/// Draws the loading screen.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{

			// If we are the only active screen, that means all the previous screens
			// must have finished transitioning off. We check for this in the Draw
			// method, rather than in Update, because it isn't enough just for the
			// screens to be gone: in order for the transition to look good we must
			// have actually drawn a frame without them before we perform the load.
			if ((ScreenState == ScreenState.Active) &&
				(ScreenManager.GetScreens().Length == 1))
			{
				// This flag is read in the next Update, so the switch happens only after a frame
				// has been drawn without the old screens.
				otherScreensAreGone = true;
			}

			// The gameplay screen takes a while to load, so we display a loading
			// message while that is going on, but the menus load very quickly, and
			// it would look silly if we flashed this up for just a fraction of a
			// second while returning from the game to the menus. This parameter
			// tells us how long the loading is going to take, so we know whether
			// to bother drawing the message.
			if (loadingIsSlow)
			{
				
				// The fade texture follows the transition alpha, while the logo is always drawn
				// fully opaque.
				Color faded = new Color(Color.White, TransitionAlpha);

				SpriteBatch spriteBatch = ScreenManager.GetAndBeginSpriteBatchNoScale();
				spriteBatch.Draw(loadingBlackTexture, loadingBlackTextureDestination, faded);
				spriteBatch.Draw(loadingTexture, loadingPosition, Color.White);
				spriteBatch.End();
			}
		}
		#endregion
	}
}
