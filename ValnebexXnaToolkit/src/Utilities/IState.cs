using Microsoft.Xna.Framework;

namespace Valnebex.Xna.Toolkit.Utilities
{
    /// <summary>
    /// Name is the key in the StateManager's StateCollection, so it must be unique there; an empty
    /// name is taken by the built-in empty state.
    /// </summary>
    public interface IState<T>
    {
        /// <summary>
        /// Compared as a collection key, so two states with the same name cannot be registered
        /// together.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Called when a state is entered the next update.
        /// </summary>
        void Enter(T that);
        /// <summary>
        /// Called when a state is leaving the next update.
        /// </summary>
        void Leave(T that);

        /// <summary>
        /// Called every update cycle. Any changes to the state should be done here.
        /// </summary>
        /// <param name="gameTime">An instance of the <see cref="Microsoft.Xna.Framework.GameTime"/>, containing information about the game's timer.</param>
        void HandleInput(GameTime gameTime, T that, object argument);
        /// <summary>
        /// Called every update cycle. Any changes to the state should be done here.
        /// </summary>
        /// <param name="gameTime">An instance of the <see cref="Microsoft.Xna.Framework.GameTime"/>, containing information about the game's timer.</param>
        void Update(GameTime gameTime, T that, object argument);

        /// <summary>
        /// Called every update cycle. Any changes to the state should be done here.
        /// </summary>
        /// <param name="gameTime">An instance of the <see cref="Microsoft.Xna.Framework.GameTime"/>, containing information about the game's timer.</param>
        void Draw(GameTime gameTime, T that, object argument);
    }
}
