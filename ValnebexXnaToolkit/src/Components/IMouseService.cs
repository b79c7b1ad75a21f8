using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Valnebex.Xna.Toolkit.Components
{

    /// <summary>
    /// Represents the state of a mouse button, which may or may not be pressed.
    /// </summary>
    public enum MouseButtonState
    {
        /// <summary>
        /// The button has been pressed between the previous and current frame.
        /// </summary>
        NewPressed,

        /// <summary>
        /// The button has been released between the previous and current frame.
        /// </summary>
        NewReleased,

        /// <summary>
        /// The button has been pressed for two or more consecutive frames.
        /// </summary>
        Pressed,

        /// <summary>
        /// The button has been released for two or more consecutive frames.
        /// </summary>
        Released,
    }

    /// <summary>
    /// The mouse service interface.
    /// </summary>
    public interface IMouseService
    {
        /// <summary>
        /// Determines whether the mouse cursor is visible or hidden.
        /// </summary>
        bool IsMouseVisible { get; set; }

        /// <summary>
        /// Gets the current state of the mouse inputs.
        /// </summary>
        MouseState CurrentMouseState { get; }
        /// <summary>
        /// Gets the previous state of the mouse inputs.
        /// </summary>
        MouseState PreviousMouseState { get; }

        /// <summary>
        /// Gets the absolute x-position of the mouse.
        /// </summary>
        int X { get; }
        /// <summary>
        /// Gets the absolute y-position of the mouse.
        /// </summary>
        int Y { get; }

        /// <summary>
        /// Gets the sum of the distance the scroll wheel has traveled during play.
        /// 120 represents a single step down.  Negative steps for upward scrolling.
        /// </summary>
        int ScrollWheelValue { get; }

        /// <summary>
        /// Gets the number of pixels the mouse has traveled along the x axis since the
        /// last poll.
        /// </summary>
        int DeltaX { get; }
        /// <summary>
        /// Gets the number of pixels the mouse has traveled along the y axis since the
        /// last poll.
        /// </summary>
        int DeltaY { get; }
        /// <summary>
        /// Gets the number of os pixels the scroll wheel has traveled
        /// </summary>
        int DeltaScrollWheelValue { get; }

        /// <summary>
        /// Gets a value indicating the current state of the left mouse button (typically the primary button).
        /// </summary>
        MouseButtonState LeftButton { get; }
        /// <summary>
        /// Gets a value indicating the current state of the right mouse button.
        /// </summary>
        MouseButtonState RightButton { get; }
        /// <summary>
        /// Gets a value indicating the current state of the middle mouse button (typically the tertiary button).
        /// </summary>
        MouseButtonState MiddleButton { get; }
        /// <summary>
        /// Gets a value indicating the current state of an auxiliary mouse button.  Usually specialized hardware
        /// and/or vendor.
        /// </summary>
        MouseButtonState XButton1 { get; }
        /// <summary>
        /// Gets a value indicating the current state of anohter auxiliary mouse button.  Usually specialized hardware
        /// and/or vendor.
        /// </summary>
        MouseButtonState XButton2 { get; }

        /// <summary>
        /// Gets a value indicating whether the scroll wheel was changed up upon the last poll.
        /// </summary>
        bool IsScrollWheelUp { get; }
        /// <summary>
        /// Gets a value indicating whether the scroll wheel was changed down upon the last poll.
        /// </summary>
        bool IsScrollWheelDown { get; }

        /// <summary>
        /// Converts the position of the mouse to a vector2.
        /// </summary>
        /// <returns>A vector containing the x/y position of the mouse cursor.</returns>
        Vector2 PositionToVector2();
    }
}
