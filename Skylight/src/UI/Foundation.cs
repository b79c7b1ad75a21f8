/*
 * Provides a base UI control: a rectangle with a two-state pointer machine, Idle and Over, driven
 * by HandleInput with the InputManager passed through as the state argument. Idle watches for the
 * pointer entering the bounds; Over raises Over each call, turns newly pressed mouse buttons into
 * clicks and returns to Idle when the pointer leaves. Enter, Leave, Over and Click go through
 * protected virtual On methods so subclasses can add behaviour around them.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Valnebex.Xna.Toolkit.Components;
using Valnebex.Xna.Toolkit.Utilities;

namespace Skylight.UI
{
    /// <summary>
    /// Filled by OverState with which buttons were newly pressed in that call and the pointer
    /// position at that moment.
    /// </summary>
    class UIClickEventArgs : EventArgs
    {
        public bool LeftButton, RightButton, MiddleButton;
        public Point Location;
    }

    class UIControl
    {
        private string name;
        private Rectangle bounds;
        private StateManager<UIControl> state = new StateManager<UIControl>();
        /// <summary>
        /// One instance is reused for every click, so a handler that keeps the arguments sees them
        /// overwritten by the next click.
        /// </summary>
        private UIClickEventArgs clickEventArgs = new UIClickEventArgs();
        /// <summary>
        /// Each event starts with an empty delegate, so the On methods invoke without a null check
        /// even when nobody subscribed.
        /// </summary>
        private EventHandler<UIClickEventArgs> click = delegate { };
        private EventHandler enter = delegate { };
        private EventHandler leave = delegate { };
        private EventHandler over = delegate { };

        public event EventHandler<UIClickEventArgs> Click
        {
            add { click += value; }
            remove { click -= value; }
        }

        public event EventHandler Enter
        {
            add { enter += value; }
            remove { enter -= value; }
        }

        public event EventHandler Leave
        {
            add { leave += value; }
            remove { leave -= value; }
        }

        public event EventHandler Over
        {
            add { over += value; }
            remove { over -= value; }
        }

        public string Name
        {
            get { return name; }
        }

        public Point Location
        {
            get { return new Point( bounds.X, bounds.Y ); }
            set
            {
                bounds.X = value.X;
                bounds.Y = value.Y;
            }
        }

        public Rectangle Bounds
        {
            get { return bounds; }
        }

        public bool IsOver
        {
            // Compares the current state's name, so it stays true from the call that saw the
            // pointer enter until the call that sees it leave.
            get { return state.CurrentState.Name == "Over"; }
        }

        /// <summary>
        /// Protected so only subclasses resize the hit area; the Location setter moves it and
        /// leaves the size alone.
        /// </summary>
        protected Point Size
        {
            get { return new Point( bounds.Width, bounds.Height ); }
            set
            {
                bounds.Width = value.X;
                bounds.Height = value.Y;
            }
        }

        /// <summary>
        /// States keep no per-control data; each receives the owning control as that and reads or
        /// changes its private fields directly.
        /// </summary>
        private abstract class State : IState<UIControl>
        {
            public abstract string Name { get; }

            public virtual void Enter( UIControl that ) { }

            public virtual void Leave( UIControl that ) { }

            public virtual void HandleInput( GameTime gameTime, UIControl that, object argument ) { }

            public virtual void Update( GameTime gameTime, UIControl that, object argument ) { }

            public virtual void Draw( GameTime gameTime, UIControl that, object argument ) { }
        }

        /// <summary>
        /// 何もせずただポインタが入ってくるのを待つ状態です。
        /// </summary>
        private sealed class IdleState : State
        {
            public override string Name { get { return "Idle"; } }

            public override void HandleInput( GameTime gameTime, UIControl that, object argument )
            {
                // The argument is the InputManager passed by UIControl.HandleInput; Update and
                // Draw pass null, which these states do not use.
                InputManager input = argument as InputManager;

                if ( that.bounds.Contains( input.Pointer ) )
                {
                    that.OnEnter( EventArgs.Empty );
                    // Idle never checks buttons, so a press in the same call as the entry is not
                    // reported as a click.
                    that.state.ChangeState( "Over" );
                }
            }
        }

        /// <summary>
        /// ポインタがこのコントロールの上に乗っている状態です。
        /// </summary>
        private sealed class OverState : State
        {
            public override string Name { get { return "Over"; } }

            public override void HandleInput( GameTime gameTime, UIControl that, object argument )
            {
                InputManager input = argument as InputManager;

                if ( !that.bounds.Contains( input.Pointer ) )
                {
                    that.OnLeave( EventArgs.Empty );
                    that.state.ChangeState( "Idle" );
                }
                else
                {
                    // Raised on every call while the pointer stays inside, before any click for
                    // that call.
                    that.OnOver( EventArgs.Empty );

                    bool leftClick = input.LeftButton == MouseButtonState.NewPressed;
                    bool rightClick = input.RightButton == MouseButtonState.NewPressed;
                    bool middleClick = input.MiddleButton == MouseButtonState.NewPressed;

                    // A click is a button going from up to down in this call; holding it does not
                    // repeat, and two buttons pressed together give one event with both flags set.
                    if ( leftClick || rightClick || middleClick )
                    {
                        that.clickEventArgs.LeftButton = leftClick;
                        that.clickEventArgs.RightButton = rightClick;
                        that.clickEventArgs.MiddleButton = middleClick;
                        that.clickEventArgs.Location = input.Pointer;
                        that.OnClick( that.clickEventArgs );
                    }
                }
            }
        }

        public UIControl( string name )
        {
            this.name = name;
            state.States.Add( new IdleState() );
            state.States.Add( new OverState() );
            // Both states are registered by name first so ChangeState can find Idle, which must be
            // current before the first HandleInput.
            state.ChangeState( "Idle" );
        }

        /// <summary>
        /// ユーザー入力を制御します。
        /// </summary>
        public virtual void HandleInput( GameTime gameTime, InputManager input )
        {
            state.HandleInput( gameTime, this, input );
        }

        public virtual void Update( GameTime gameTime )
        {
            state.Update( gameTime, this, null );
        }

        public virtual void Draw( GameTime gameTime )
        {
            state.Draw( gameTime, this, null );
        }

        protected virtual void OnClick( UIClickEventArgs e )
        {
            click( this, e );
        }

        protected virtual void OnEnter( EventArgs e )
        {
            enter( this, e );
        }

        protected virtual void OnLeave( EventArgs e )
        {
            leave( this, e );
        }

        protected virtual void OnOver( EventArgs e )
        {
            over( this, e );
        }
    }
}
