/*
 * Tracks the keyboard across frames: each Update reads the keyboard and hands the state to Poll,
 * which moves the current state into the previous one, so the edge queries compare the two latest
 * polls. Poll is internal, so code in the same assembly can feed it a chosen state instead of the
 * real keyboard. Until the first poll, the previous state is the default, with no keys down.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Valnebex.Xna.Toolkit.Components
{
    /// <summary>
    /// Polls the keyboard once a frame and registers itself as the <see cref="IKeyboardService" />.
    /// </summary>
    public class KeyboardComponent : GameComponent, IKeyboardService
    {
        public KeyboardComponent(Game game) : base(game)
        {
            game.Services.AddService(typeof(IKeyboardService), this);
        }

        public KeyboardState CurrentKeyboardState { get; private set; }

        public KeyboardState PreviousKeyboardState { get; private set; }

        /// <summary>
        /// True only on the first poll where the key is down; a key held across polls returns
        /// false.
        /// </summary>
        public bool IsNewPressed(Keys key)
        {
            return CurrentKeyboardState.IsKeyDown(key) && PreviousKeyboardState.IsKeyUp(key);
        }

        public bool IsNewReleased(Keys key)
        {
            return CurrentKeyboardState.IsKeyUp(key) && PreviousKeyboardState.IsKeyDown(key);
        }

        public bool IsPressed(Keys key)
        {
            return CurrentKeyboardState.IsKeyDown(key);
        }

        public bool IsReleased(Keys key)
        {
            return CurrentKeyboardState.IsKeyUp(key);
        }

        public override void Initialize()
        {
            // A key already held at start is not taken for a new press.
            CurrentKeyboardState = Keyboard.GetState();
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            Poll(Keyboard.GetState());
            base.Update(gameTime);
        }

        internal void Poll(KeyboardState state)
        {
            // The current state must be copied to the previous one before it is overwritten, or
            // both would hold the new state.
            PreviousKeyboardState = CurrentKeyboardState;
            CurrentKeyboardState = state;
        }
    }
}
