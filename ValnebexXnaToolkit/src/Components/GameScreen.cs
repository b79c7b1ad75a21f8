using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Valnebex.Xna.Toolkit.Components
{
    /// <summary>
    /// A screen held by <see cref="GameScreenComponent" />, with its own on and off transitions.
    /// </summary>
    public abstract class GameScreen
    {
        private bool isExiting;
        private bool otherScreenHasFocus;
        // 1 = fully off, 0 = fully shown.
        private float transitionPosition = 1;

        public bool IsPopup { get; protected set; }

        public TimeSpan TransitionOnTime { get; protected set; }

        public TimeSpan TransitionOffTime { get; protected set; }

        public float TransitionAlpha
        {
            get { return 1 - transitionPosition; }
        }

        public ScreenState ScreenState { get; protected set; }

        /// <summary>
        /// True while this screen has the focus and is coming on or shown.
        /// </summary>
        public bool IsActive
        {
            get { return !otherScreenHasFocus && (ScreenState == ScreenState.TransitionOn || ScreenState == ScreenState.Shown); }
        }

        public GameScreenComponent ScreenManager { get; internal set; }

        public Game Game
        {
            get { return ScreenManager.Game; }
        }

        protected SpriteBatch SpriteBatch
        {
            get { return ScreenManager.SpriteBatch; }
        }

        protected GraphicsDevice GraphicsDevice
        {
            get { return ScreenManager.GraphicsDevice; }
        }

        protected virtual void Initialize() { }

        protected virtual void LoadContent() { }

        protected virtual void UnloadContent() { }

        protected virtual void HandleInput(GameTime gameTime) { }

        protected virtual void Draw(GameTime gameTime) { }

        /// <summary>
        /// Raised once, when ExitScreen starts the exit (not when the screen is removed).
        /// </summary>
        protected virtual void OnExiting(EventArgs e) { }

        /// <summary>
        /// Raised when the screen gets the focus back after a screen above it goes away.
        /// </summary>
        protected virtual void OnActivated(EventArgs e) { }

        /// <summary>
        /// Runs every frame for every screen and drives the transitions; an exiting screen is
        /// removed once its off transition is over.
        /// </summary>
        protected virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (isExiting)
            {
                ScreenState = ScreenState.TransitionOff;
                if (!UpdateTransition(gameTime, TransitionOffTime, 1))
                    ScreenManager.RemoveScreen(this);
            }
            else if (coveredByOtherScreen)
            {
                ScreenState = UpdateTransition(gameTime, TransitionOffTime, 1) ? ScreenState.TransitionOff : ScreenState.Hidden;
            }
            else
            {
                ScreenState = UpdateTransition(gameTime, TransitionOnTime, -1) ? ScreenState.TransitionOn : ScreenState.Shown;
            }
        }

        // Returns false once the transition has reached its end.
        private bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float delta = time == TimeSpan.Zero ? 1 : (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);
            transitionPosition += delta * direction;
            if ((direction < 0 && transitionPosition <= 0) || (direction > 0 && transitionPosition >= 1))
            {
                transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Starts the off transition; the screen is removed when it ends. Later calls do nothing.
        /// </summary>
        public void ExitScreen()
        {
            if (isExiting)
                return;
            // Set before OnExiting, so an OnExiting that exits every screen skips this one.
            isExiting = true;
            // A leaving screen gets no more input, even when it exits in the middle of a frame.
            ScreenState = ScreenState.TransitionOff;
            OnExiting(EventArgs.Empty);
            if (TransitionOffTime == TimeSpan.Zero)
                ScreenManager.RemoveScreen(this);
        }

        internal void Load()
        {
            Initialize();
            LoadContent();
        }

        internal void Unload()
        {
            UnloadContent();
        }

        internal void UpdateScreen(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            bool regainsFocus = this.otherScreenHasFocus && !otherScreenHasFocus;
            this.otherScreenHasFocus = otherScreenHasFocus;
            if (regainsFocus)
                OnActivated(EventArgs.Empty);
            Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        internal void HandleScreenInput(GameTime gameTime)
        {
            HandleInput(gameTime);
        }

        internal void DrawScreen(GameTime gameTime)
        {
            Draw(gameTime);
        }
    }
}
