namespace Valnebex.Xna.Toolkit.Tweening
{
    /// <summary>
    /// An interface for a parmeterized tween that acts upon a certain type.
    /// </summary>
    public interface ITween
    {
        /// <summary>
        /// Retrieves the value of the method at the given set of function values.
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
        float GetValue(float time, float begin, float change, float duration);
    }
}
