using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Game component that keeps the stack of screens and updates, feeds input to and draws them.
    /// Screens draw into the 800x480 target that InfiniteCaveGame letterboxes into the window at
    /// the rectangle (xDiff, yDiff, width, height).
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        #region Fields

        /// <summary>
        /// Left edge of the letterboxed 800x480 render target in the window.
        /// </summary>
        public int xDiff;

        /// <summary>
        /// Top edge of the letterboxed 800x480 render target in the window.
        /// </summary>
        public int yDiff;

        /// <summary>
        /// Width of the letterboxed 800x480 render target in the window.
        /// </summary>
        public int width;

        /// <summary>
        /// Height of the letterboxed 800x480 render target in the window.
        /// </summary>
        public int height;

        /// <summary>
        /// The screens, bottom first. Guarded by screensLock.
        /// </summary>
        private readonly List<GameScreen> screens = new List<GameScreen>();

        /// <summary>
        /// Screens added from other threads, waiting for the game thread to load them. Guarded by
        /// screensLock.
        /// </summary>
        private readonly List<GameScreen> pendingScreens = new List<GameScreen>();

        private readonly object screensLock = new object();

        /// <summary>
        /// The thread the game runs on; screens load their content only there.
        /// </summary>
        private readonly int gameThreadId;

        private bool isInitialized;

        /// <summary>
        /// The screen whose boxes are registered with InputScreen, and the boxes registered for it.
        /// </summary>
        private GameScreen inputScreen;
        private List<InputBox> registeredBoxes = new List<InputBox>();

        #endregion

        #region Properties

        /// <summary>
        /// The sprite batch shared by all screens.
        /// </summary>
        public SpriteBatch SpriteBatch { get; private set; }

        /// <summary>
        /// Whether a popup already drew the fullscreen fade this frame; cleared before each frame
        /// is drawn.
        /// </summary>
        public bool FadedoutTextureDrawn { get; set; }

        #endregion

        #region Initialization

        /// <summary>
        /// Creates the screen manager for a game. It must be created on the game's thread.
        /// </summary>
        public ScreenManager(Game game)
            : base(game)
        {
            gameThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// Initializes the component; screens added from now on load their content at once.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            isInitialized = true;
        }

        /// <summary>
        /// Creates the shared sprite batch and loads the screens added before initialization.
        /// </summary>
        protected override void LoadContent()
        {
            SpriteBatch = new SpriteBatch(GraphicsDevice);

            // The letterbox is known from the start, so the first touches map correctly.
            UpdateViewPort();

            foreach (GameScreen screen in GetScreens())
            {
                screen.LoadContent();
            }
        }

        /// <summary>
        /// Unloads every screen's content.
        /// </summary>
        protected override void UnloadContent()
        {
            foreach (GameScreen screen in GetScreens())
            {
                screen.UnloadContent();
            }
        }

        #endregion

        #region Screens

        /// <summary>
        /// Adds a screen to the top of the stack and loads its content. Safe from any thread: a
        /// screen added from another thread joins the stack in the game thread's next Update.
        /// </summary>
        public void AddScreen(GameScreen screen)
        {
            screen.ScreenManager = this;
            screen.IsExiting = false;

            if (Thread.CurrentThread.ManagedThreadId != gameThreadId)
            {
                lock (screensLock)
                {
                    pendingScreens.Add(screen);
                }
                return;
            }

            lock (screensLock)
            {
                screens.Add(screen);
            }

            // Before initialization, LoadContent above loads it.
            if (isInitialized)
            {
                screen.LoadContent();
            }
        }

        /// <summary>
        /// Removes a screen at once, without a transition. Its touch boxes are dropped in the next
        /// Update.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            bool removed;
            lock (screensLock)
            {
                removed = screens.Remove(screen);
                pendingScreens.Remove(screen);
            }

            if (removed && isInitialized)
            {
                screen.UnloadContent();
            }
        }

        /// <summary>
        /// Returns a snapshot of the current screens, bottom first. Safe from any thread.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            lock (screensLock)
            {
                return screens.ToArray();
            }
        }

        /// <summary>
        /// Waits for the worker threads the screens started (the loading boxes' threads).
        /// </summary>
        public void JoinThreads()
        {
            foreach (GameScreen screen in GetScreens())
            {
                LoadingBoxScreen loadingBoxScreen = screen as LoadingBoxScreen;
                if (loadingBoxScreen != null)
                {
                    loadingBoxScreen.Join();
                }
            }
        }

        #endregion

        #region Update

        /// <summary>
        /// Updates every screen, top first; the topmost screen that is not exiting gets the focus:
        /// its touch boxes are registered with InputScreen and it handles input.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Screens added from other threads join the stack here, on the game thread.
            GameScreen[] pending;
            lock (screensLock)
            {
                pending = pendingScreens.ToArray();
                pendingScreens.Clear();
                screens.AddRange(pending);
            }
            foreach (GameScreen screen in pending)
            {
                screen.LoadContent();
            }

            // Screens may add or remove screens while they update, so work from a copy.
            List<GameScreen> screensToUpdate = new List<GameScreen>(GetScreens());

            bool otherScreenHasFocus = false;
            bool coveredByOtherScreen = false;
            GameScreen focusedScreen = null;

            while (screensToUpdate.Count > 0)
            {
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                // A screen removed by one above it this frame is skipped.
                lock (screensLock)
                {
                    if (!screens.Contains(screen))
                    {
                        continue;
                    }
                }

                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                if (screen.ScreenState == ScreenState.TransitionOn || screen.ScreenState == ScreenState.Active)
                {
                    // The first such screen from the top has the focus.
                    if (!otherScreenHasFocus)
                    {
                        focusedScreen = screen;
                        RegisterInputBoxes(screen);
                        screen.HandleInput();

                        otherScreenHasFocus = true;
                    }

                    // A popup leaves the screens below it visible.
                    if (!screen.IsPopup)
                    {
                        coveredByOtherScreen = true;
                    }
                }
            }

            // With no screen focused, no boxes stay registered.
            if (focusedScreen == null)
            {
                RegisterInputBoxes(null);
            }
        }

        /// <summary>
        /// Makes the given screen's boxes the registered ones, dropping the previous screen's. A
        /// screen that gains the focus starts with every box in the NONE condition.
        /// </summary>
        private void RegisterInputBoxes(GameScreen screen)
        {
            if (screen == inputScreen)
            {
                return;
            }

            InputScreen.Remove(registeredBoxes);
            registeredBoxes = new List<InputBox>();

            if (screen != null)
            {
                registeredBoxes.AddRange(screen.InputBoxes);
                foreach (InputBox box in registeredBoxes)
                {
                    box.condition = InputBox.TouchCondition.NONE;
                }
                InputScreen.Add(registeredBoxes);
            }

            inputScreen = screen;
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Draws every screen that is not hidden, bottom first, into the current render target.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Each frame the first popup draws the fullscreen fade again.
            FadedoutTextureDrawn = false;

            foreach (GameScreen screen in GetScreens())
            {
                if (screen.ScreenState == ScreenState.Hidden)
                {
                    continue;
                }

                screen.Draw(gameTime);
            }
        }

        /// <summary>
        /// Begins the shared sprite batch without a scaling transform and returns it. Screens draw
        /// in 800x480 coordinates; InfiniteCaveGame scales the whole target into the window.
        /// </summary>
        public SpriteBatch GetAndBeginSpriteBatchNoScale(SpriteSortMode sortMode = SpriteSortMode.Deferred, BlendState blendState = null)
        {
            SpriteBatch.Begin(sortMode, blendState);
            return SpriteBatch;
        }

        /// <summary>
        /// Begins the shared sprite batch for a full-screen page over the screens below it: the
        /// fade, drawn once a frame by the first page or popup, then the page's background.
        /// </summary>
        public SpriteBatch BeginPage(Texture2D fadeTexture, Texture2D backgroundTexture)
        {
            SpriteBatch spriteBatch = GetAndBeginSpriteBatchNoScale();
            if (!FadedoutTextureDrawn)
            {
                FadedoutTextureDrawn = true;
                spriteBatch.Draw(fadeTexture, InfiniteCaveGame.DISPLAY_RECTANGLE, Color.White);
            }
            spriteBatch.Draw(backgroundTexture, InfiniteCaveGame.DISPLAY_RECTANGLE, Color.White);
            return spriteBatch;
        }

        /// <summary>
        /// Recomputes the letterbox rectangle: the largest 800x480-shaped rectangle that fits the
        /// back buffer above the ad banner (InfiniteCaveGame.AdSize pixels at the bottom), centred
        /// in that area.
        /// </summary>
        public void UpdateViewPort()
        {
            PresentationParameters parameters = GraphicsDevice.PresentationParameters;
            int areaWidth = parameters.BackBufferWidth;
            int areaHeight = parameters.BackBufferHeight - InfiniteCaveGame.AdSize;

            // The smaller of the two scales keeps the whole 800x480 image visible.
            float scale = Math.Min(
                (float)areaWidth / InfiniteCaveGame.DISPLAY_WIDTH,
                (float)areaHeight / InfiniteCaveGame.DISPLAY_HEIGHT);

            width = (int)(InfiniteCaveGame.DISPLAY_WIDTH * scale);
            height = (int)(InfiniteCaveGame.DISPLAY_HEIGHT * scale);
            xDiff = (areaWidth - width) / 2;
            yDiff = (areaHeight - height) / 2;
        }

        #endregion
    }
}
