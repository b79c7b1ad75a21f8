/*
 * Declares keyboard queries: current and previous KeyboardState snapshots, plus per-key pressed,
 * released and newly pressed or released checks.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Valnebex.Xna.Toolkit.Components
{
    public interface IKeyboardService
    {
        KeyboardState CurrentKeyboardState { get; }

        KeyboardState PreviousKeyboardState { get; }

        bool IsNewPressed(Keys key);

        bool IsNewReleased(Keys key);

        bool IsPressed(Keys key);

        bool IsReleased(Keys key);
    }
}
