/*
 * Base class for IState implementations: only Name and Update must be overridden, while Enter,
 * Leave, HandleInput and Draw default to doing nothing.
 */
using Microsoft.Xna.Framework;

namespace Valnebex.Xna.Toolkit.Utilities
{
    public abstract class State<T> : IState<T>
    {
        public abstract string Name { get; }

        public virtual void Enter(T that) { }
        public virtual void Leave(T that) { }

        public virtual void HandleInput(GameTime gameTime, T that, object argument) { }
        public abstract void Update(GameTime gameTime, T that, object argument);
        public virtual void Draw(GameTime gameTime, T that, object argument) { }
    }
}
