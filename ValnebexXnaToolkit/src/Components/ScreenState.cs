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
    /// Enumeration representing the states of a game screen.
    /// </summary>
    public enum ScreenState
    {
        /// <summary>
        /// The screen is executing its 'on-coming-page' transitions.
        /// </summary>
        TransitionOn,

        /// <summary>
        /// The screen has finished its entry transition and 'OnShow' is fired.  All screens
        /// that are non-blocking are also in this state and may accept input.
        /// </summary>
        Shown,

        /// <summary>
        /// The screen has been slated for closing and is executing its 'off-coming-page' transitions.
        /// </summary>
        TransitionOff,

        /// <summary>
        /// The screen has finished its exit transition and 'onHidden' is fired.
        /// </summary>
        Hidden,
    }
}
