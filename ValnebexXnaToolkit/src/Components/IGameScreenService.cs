using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Valnebex.Xna.Toolkit;
using Valnebex.Xna.Toolkit.Tweening;
using Valnebex.Xna.Toolkit.Utilities;

namespace Valnebex.Xna.Toolkit.Components
{
    /// <summary>
    /// Holds the set of game screens; GetScreens returns them as an array.
    /// </summary>
    public interface IGameScreenService
    {
        /// <summary>
        /// Gets the total number of game screens held in this service.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Adds a new screen to test the screen service.
        /// </summary>
        void AddScreen(GameScreen screen);

        /// <summary>
        /// Removes the screen specifed.
        /// </summary>
        /// <param name="screen"></param>
        void RemoveScreen(GameScreen screen);

        /// <summary>
        /// Gets the game screens held in this service.
        /// </summary>
        GameScreen[] GetScreens();
    }
}
