using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Valnebex.Xna.Toolkit.Components
{
    /// <summary>
    /// The screen stack: updates every screen top-down, gives input only to the top screen that
    /// has the focus, and draws the screens that are not hidden bottom-up.
    /// </summary>
    public class GameScreenComponent : DrawableGameComponent, IGameScreenService
    {
        private readonly List<GameScreen> screens = new List<GameScreen>();
        // The screens still to be updated this frame; screens added meanwhile wait for the next one.
        private readonly List<GameScreen> screensToUpdate = new List<GameScreen>();
        private Texture2D whiteTexture;

        internal SpriteBatch SpriteBatch { get; private set; }

        public GameScreenComponent(Game game) : base(game)
        {
        }

        /// <summary>
        /// Counts every screen until it is removed, exiting ones included.
        /// </summary>
        public int Count
        {
            get { return screens.Count; }
        }

        protected override void LoadContent()
        {
            SpriteBatch = new SpriteBatch(GraphicsDevice);
            whiteTexture = new Texture2D(GraphicsDevice, 1, 1);
            whiteTexture.SetData(new[] { Color.White });
        }

        /// <summary>
        /// Adds the screen on top and initializes and loads it at once.
        /// </summary>
        public void AddScreen(GameScreen screen)
        {
            screen.ScreenManager = this;
            screens.Add(screen);
            screen.Load();
        }

        /// <summary>
        /// Removes the screen at once, without a transition or OnExiting, and unloads it.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            screens.Remove(screen);
            screensToUpdate.Remove(screen);
            screen.Unload();
        }

        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }

        public override void Update(GameTime gameTime)
        {
            screensToUpdate.Clear();
            screensToUpdate.AddRange(screens);

            bool otherScreenHasFocus = false;
            bool coveredByOtherScreen = false;
            while (screensToUpdate.Count > 0)
            {
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                screen.UpdateScreen(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                if (screen.ScreenState == ScreenState.TransitionOn || screen.ScreenState == ScreenState.Shown)
                {
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleScreenInput(gameTime);
                        otherScreenHasFocus = true;
                    }
                    // A popup leaves the screens below it visible.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            foreach (GameScreen screen in screens.ToArray())
            {
                if (screen.ScreenState != ScreenState.Hidden)
                    screen.DrawScreen(gameTime);
            }
        }

        /// <summary>
        /// Covers the whole viewport with the color at the given opacity.
        /// </summary>
        public void FadeBackBuffer(Color color, float alpha)
        {
            FillScreen(new Color(color, alpha));
        }

        public void FillScreen(Color color)
        {
            Viewport vp = GraphicsDevice.Viewport;
            FillRectangle(new Rectangle(0, 0, vp.Width, vp.Height), color);
        }

        /// <summary>
        /// Fills the rectangle (viewport coordinates) in a batch of its own.
        /// </summary>
        public void FillRectangle(Rectangle rectangle, Color color)
        {
            SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            SpriteBatch.Draw(whiteTexture, rectangle, color);
            SpriteBatch.End();
        }
    }
}
