/*
 * Shows a popup box with a title and message while a caller-supplied thread runs. LoadContent lays
 * out the box and starts the thread if it is unstarted. HandleInput checks the thread state on
 * each call and, once the thread has stopped, raises Finished and closes the screen. Join lets
 * other code block until the same thread ends.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Threading;

namespace InfiniteCave
{
	class LoadingBoxScreen : GameScreen
	{
		#region fields
		string title;
		string message;

		Texture2D backgroundTexture;
		Vector2 backgroundPosition;

		Texture2D loadingBlackTexture;
		Rectangle loadingBlackTextureDestination;

		Vector2 confirmPosition;
		Vector2 messagePosition;

		Thread thread;
		#endregion

		#region events
		/// <summary>
		/// Raised from HandleInput, on whichever thread calls it, once the worker thread is seen
		/// stopped and before the screen begins exiting.
		/// </summary>
		public event EventHandler<EventArgs> Finished;

		#endregion

		#region constructor
		public LoadingBoxScreen(string title, string message, Thread thread)
		{
			this.title = title;
			this.message = message;

			IsPopup = true;
			TransitionOnTime = TimeSpan.FromSeconds(.2);
			TransitionOffTime = TimeSpan.FromSeconds(.2);

			this.thread = thread;
		}
		#endregion

		#region public override void LoadContent()
		public override void LoadContent()
		{
			ContentManager content = ScreenManager.Game.Content;
			backgroundTexture = content.Load<Texture2D>("Textures\\MainMenu\\Confirm");
			loadingBlackTexture = content.Load<Texture2D>("Textures\\GameScreens\\FadeScreen");

			Rectangle titleSafe = InfiniteCaveGame.DISPLAY_RECTANGLE;
			
			backgroundPosition = new Vector2(((titleSafe.Width - backgroundTexture.Width) / 2), (titleSafe.Height - backgroundTexture.Height) / 2);
			loadingBlackTextureDestination = new Rectangle(titleSafe.X, titleSafe.Y, titleSafe.Width, titleSafe.Height);

			confirmPosition.X = backgroundPosition.X + ((backgroundTexture.Width - (Fonts.HeaderFont.MeasureString(title)).X) / 2);
			confirmPosition.Y = backgroundPosition.Y + 31;

			// The message field is replaced by its broken form here, so the centring below
			// measures the broken text rather than the original string.
			message = Fonts.BreakTextIntoLines(message, 36, 10);

			messagePosition.X = backgroundPosition.X + ((int)((backgroundTexture.Width - (Fonts.GearInfoFont.MeasureString(message)).X) / 2));
			// The vertical position doubles the box offset and then moves up 13 pixels; a box at y
			// = 100 puts the message at 187.
			messagePosition.Y = (backgroundPosition.Y * 2) - 13;

			// Only an unstarted thread is started, so a thread the caller has already started is
			// left running and simply watched.
			if (thread.ThreadState == ThreadState.Unstarted)
			{
				thread.Start();
			}
		}
		#endregion
		#region public override void HandleInput()
		public override void HandleInput()
		{
			// Checked on each input pass; until the thread reaches Stopped, the popup stays up and
			// does nothing with input.
			if(thread.ThreadState == ThreadState.Stopped)
			{
				if(Finished != null)
				{
					Finished(this, new EventArgs());
				}
				ExitScreen();
			}
		}
		#endregion

		#region public override void Draw(GameTime gameTime)
		public override void Draw(GameTime gameTime)
		{
			SpriteBatch spriteBatch = ScreenManager.GetAndBeginSpriteBatchNoScale();
			// The shared flag makes the full-screen fade draw at most once a frame, even across
			// several popups. ScreenManager.Draw clears it before each frame.
			if (!ScreenManager.FadedoutTextureDrawn)
			{
				ScreenManager.FadedoutTextureDrawn = true;
				spriteBatch.Draw(loadingBlackTexture, loadingBlackTextureDestination, Color.White);
			}
			spriteBatch.Draw(backgroundTexture, backgroundPosition, Color.White);
			spriteBatch.DrawString(Fonts.HeaderFont, title, confirmPosition, Fonts.CountColor);
			spriteBatch.DrawString(Fonts.GearInfoFont, message, messagePosition, Fonts.CountColor);
			
			spriteBatch.End();
		}
		#endregion

		#region public void Join()
		public void Join()
		{
			thread.Join();
		}
		#endregion
	}
}
