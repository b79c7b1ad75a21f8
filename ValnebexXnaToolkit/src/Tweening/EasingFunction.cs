namespace Valnebex.Xna.Toolkit.Tweening
{
    /// <summary>
    /// A delegate describing a time due that has been modified using an easing function.
    /// </summary>
    /// <param name="time">
    /// The time value to modify.
    /// </param>
    /// <param name="begin">
    /// The starting value for the sequence.
    /// </param>
    /// <param name="change">
    /// The total amount to move from begin.
    /// </param>
    /// <param name="duration">
    /// The total amount of time it takes to move from begin to begin + change.
    /// </param>
    /// <param name="options">An array of options that specific easing 
    /// functions may need.
    /// </param>
    public delegate float EasingFunction(float time, 
        float begin, float change, float duration, params float[] options);
}
