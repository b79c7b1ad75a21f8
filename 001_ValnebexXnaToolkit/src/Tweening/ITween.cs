namespace Valnebex.Xna.Toolkit.Tweening
{
    using Valnebex.Xna.Toolkit.Tweening.Easing;

    /// <summary>
    /// トゥイーニングの算出方法を定義する
    /// </summary>
    public interface ITween
    {
        /// <summary>
        /// 指定した time の値を返します。
        /// </summary>
        /// <param name="time">現在の時間</param>
        /// <param name="begin">変化する対象の初期値</param>
        /// <param name="change">変化する対象の変化量</param>
        /// <param name="duration">変化にかかる時間</param>
        float GetValue(float time, float begin, float change, float duration);
    }
}
