using System;
using System.Collections.Generic;
using System.Linq;
using InfiniteCave;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace InfiniteCave.Tests
{
    /// <summary>
    /// A real game with a ScreenManager, the fonts and InputManager, set up as InfiniteCaveGame
    /// sets them up, and driven one frame at a time by the test with the mouse and keys it gives.
    /// </summary>
    internal sealed class ScreenTestGame : Game
    {
        /// <summary>
        /// The length of one frame.
        /// </summary>
        public static readonly GameTime FrameTime = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60));

        private readonly GraphicsDeviceManager graphics;

        public ScreenManager ScreenManager { get; }

        public ScreenTestGame()
        {
            graphics = new GraphicsDeviceManager(this)
            {
                PreferredBackBufferWidth = InfiniteCaveGame.DISPLAY_WIDTH,
                PreferredBackBufferHeight = InfiniteCaveGame.DISPLAY_HEIGHT
            };
            Content = new PlaceholderContentManager(Services, "Content");

            ScreenManager = new ScreenManager(this);
            Components.Add(ScreenManager);
        }

        protected override void Initialize()
        {
            InputManager.Initialize(ScreenManager);
            base.Initialize();
        }

        protected override void LoadContent()
        {
            Fonts.LoadContent(Content);
        }

        /// <summary>
        /// Opens the window and initializes the game and its components.
        /// </summary>
        public ScreenTestGame Start()
        {
            RunOneFrame();
            return this;
        }

        /// <summary>
        /// Runs one frame: the input, then the screens' update and draw.
        /// </summary>
        public void Frame(MouseState mouse, params Keys[] keys)
        {
            InputManager.Update(mouse, new KeyboardState(keys));
            ScreenManager.Update(FrameTime);
            ScreenManager.Draw(FrameTime);
        }

        /// <summary>
        /// Runs one frame with the given keys held and the mouse up.
        /// </summary>
        public void Frame(params Keys[] keys)
        {
            Frame(new MouseState(), keys);
        }

        /// <summary>
        /// Presses a key for one frame and releases it in the next.
        /// </summary>
        public void Press(Keys key)
        {
            Frame(key);
            Frame();
        }

        /// <summary>
        /// Mouse state with the left button pressed or not at a point of the 800x480 screen,
        /// placed in the window through the manager's letterbox.
        /// </summary>
        public MouseState MouseAt(Point point, bool pressed)
        {
            int x = ScreenManager.xDiff + point.X * ScreenManager.width / InfiniteCaveGame.DISPLAY_WIDTH;
            int y = ScreenManager.yDiff + point.Y * ScreenManager.height / InfiniteCaveGame.DISPLAY_HEIGHT;
            return new MouseState(x, y, 0, pressed ? ButtonState.Pressed : ButtonState.Released,
                ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
        }

        /// <summary>
        /// Presses the mouse at the centre of a box for one frame and releases it in the next.
        /// </summary>
        public void Tap(InputBox box)
        {
            Frame(MouseAt(box.bounds.Center, true));
            Frame(MouseAt(box.bounds.Center, false));
        }

        /// <summary>
        /// The screen on top of the stack.
        /// </summary>
        public GameScreen TopScreen
        {
            get { return ScreenManager.GetScreens().Last(); }
        }

        /// <summary>
        /// Content loaded from the built .xnb files, where a texture not built in this area (the
        /// world art that the screens share) is a flat stand-in texture.
        /// </summary>
        private sealed class PlaceholderContentManager : ContentManager
        {
            private readonly Dictionary<string, Texture2D> standIns = new Dictionary<string, Texture2D>();

            public PlaceholderContentManager(IServiceProvider services, string rootDirectory)
                : base(services, rootDirectory)
            {
            }

            public override T Load<T>(string assetName)
            {
                try
                {
                    return base.Load<T>(assetName);
                }
                catch (ContentLoadException) when (typeof(T) == typeof(Texture2D))
                {
                    Texture2D texture;
                    if (!standIns.TryGetValue(assetName, out texture))
                    {
                        GraphicsDevice device = ((IGraphicsDeviceService)ServiceProvider.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice;
                        texture = new Texture2D(device, 64, 32);
                        texture.SetData(Enumerable.Repeat(Color.Gray, 64 * 32).ToArray());
                        standIns[assetName] = texture;
                    }
                    return (T)(object)texture;
                }
            }
        }
    }

    /// <summary>
    /// A screen that counts its content loads, input passes and draws.
    /// </summary>
    internal class CountingScreen : GameScreen
    {
        public int Loads;
        public int Inputs;
        public int Draws;
        public int LoadThreadId;
        public readonly InputBox Box = new InputBox(new Rectangle(100, 100, 100, 40));

        public CountingScreen(bool isPopup = false, double onSeconds = 0, double offSeconds = 0)
        {
            IsPopup = isPopup;
            TransitionOnTime = TimeSpan.FromSeconds(onSeconds);
            TransitionOffTime = TimeSpan.FromSeconds(offSeconds);
            AddInputBox(Box);
        }

        public override void LoadContent()
        {
            Loads++;
            LoadThreadId = Environment.CurrentManagedThreadId;
        }

        public override void HandleInput()
        {
            Inputs++;
        }

        public override void Draw(GameTime gameTime)
        {
            Draws++;
        }
    }
}
