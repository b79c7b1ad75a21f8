namespace Valnebex.Xna.Toolkit.Tweening
{
    using Valnebex.Xna.Toolkit.Tweening.Easing;

    /// <summary>
    /// トゥイーニングの算出方法を定義する
    /// An interface for a parmeterized tween that acts upon a certain type.
    /// </summary>
    public interface ITween
    {
        /// <summary>
        /// 指定した time の値を返します。
        /// Retrieves the value of the method at the given set of function values.
        /// </summary>
        /// <param name="time">
        /// 現在の時間
        /// The time value to modify.
        /// </param>
        /// <param name="begin">
        /// 変化する対象の初期値
        /// The starting value for the sequence.
        /// </param>
        /// <param name="change">
        /// 変化する対象の変化量
        /// The total amount to move from begin.
        /// </param>
        /// <param name="duration">
        /// 変化にかかる時間
        /// The total amount of time it takes to move from begin to begin + change.
        /// </param>
        float GetValue(float time, float begin, float change, float duration);
    }
}
