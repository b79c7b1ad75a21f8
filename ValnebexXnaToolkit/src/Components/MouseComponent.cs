/*
 * Tracks the mouse across frames the same way the keyboard component does: each Update reads the
 * mouse and hands it to Poll, which moves the current state into the previous one. Deltas and
 * button states compare those two polls. Wheel values come out with the opposite sign to
 * MonoGame's. The component adds itself to the game's services as IMouseService when it is
 * constructed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Valnebex.Xna.Toolkit.Components
{
    /// <summary>
    /// Polls the mouse once a frame and registers itself as the <see cref="IMouseService" />.
    /// </summary>
    public class MouseComponent : GameComponent, IMouseService
    {
        public MouseComponent(Game game) : base(game)
        {
            game.Services.AddService(typeof(IMouseService), this);
        }

        /// <summary>
        /// Reads and writes Game.IsMouseVisible directly; no state is kept here.
        /// </summary>
        public bool IsMouseVisible
        {
            get { return Game.IsMouseVisible; }
            set { Game.IsMouseVisible = value; }
        }

        public MouseState CurrentMouseState { get; private set; }

        public MouseState PreviousMouseState { get; private set; }

        public int X
        {
            get { return CurrentMouseState.X; }
        }

        public int Y
        {
            get { return CurrentMouseState.Y; }
        }

        // MonoGame counts a step up as +120; this service counts a step down as +120.
        public int ScrollWheelValue
        {
            get { return -CurrentMouseState.ScrollWheelValue; }
        }

        public int DeltaX
        {
            get { return CurrentMouseState.X - PreviousMouseState.X; }
        }

        public int DeltaY
        {
            get { return CurrentMouseState.Y - PreviousMouseState.Y; }
        }

        public int DeltaScrollWheelValue
        {
            // The wheel delta also uses this service's sign. For example, previous 240 and current
            // 120 (a step down in MonoGame's count) gives +120, so IsScrollWheelDown is true and
            // IsScrollWheelUp is false.
            get { return PreviousMouseState.ScrollWheelValue - CurrentMouseState.ScrollWheelValue; }
        }

        public MouseButtonState LeftButton
        {
            get { return GetState(PreviousMouseState.LeftButton, CurrentMouseState.LeftButton); }
        }

        public MouseButtonState RightButton
        {
            get { return GetState(PreviousMouseState.RightButton, CurrentMouseState.RightButton); }
        }

        public MouseButtonState MiddleButton
        {
            get { return GetState(PreviousMouseState.MiddleButton, CurrentMouseState.MiddleButton); }
        }

        public MouseButtonState XButton1
        {
            get { return GetState(PreviousMouseState.XButton1, CurrentMouseState.XButton1); }
        }

        public MouseButtonState XButton2
        {
            get { return GetState(PreviousMouseState.XButton2, CurrentMouseState.XButton2); }
        }

        public bool IsScrollWheelUp
        {
            get { return DeltaScrollWheelValue < 0; }
        }

        public bool IsScrollWheelDown
        {
            get { return DeltaScrollWheelValue > 0; }
        }

        public Vector2 PositionToVector2()
        {
            return new Vector2(X, Y);
        }

        public override void Initialize()
        {
            // Starting from the real state keeps the first frame's deltas at zero.
            CurrentMouseState = Mouse.GetState();
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            Poll(Mouse.GetState());
            base.Update(gameTime);
        }

        internal void Poll(MouseState state)
        {
            // The current state must be copied to the previous one before it is overwritten, or
            // every delta and button edge would read as unchanged.
            PreviousMouseState = CurrentMouseState;
            CurrentMouseState = state;
        }

        /// <summary>
        /// Down on both polls gives Pressed, down only now gives NewPressed, up only now gives
        /// NewReleased, and up on both gives Released.
        /// </summary>
        private static MouseButtonState GetState(ButtonState previous, ButtonState current)
        {
            if (current == ButtonState.Pressed)
                return previous == ButtonState.Pressed ? MouseButtonState.Pressed : MouseButtonState.NewPressed;
            return previous == ButtonState.Pressed ? MouseButtonState.NewReleased : MouseButtonState.Released;
        }
    }
}
