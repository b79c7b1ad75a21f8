/*
 * ITween that delegates to Quadratic.EasePercent, using one blend value that is kept within [-1,
 * 1].
 */
namespace Valnebex.Xna.Toolkit.Tweening
{
    using Valnebex.Xna.Toolkit.Tweening.Easing;

    /// <summary>
    /// 線形のトゥイーニングを実行する
    /// 動作は Quadratic.EasePercent と同じです
    /// </summary>
    public class SimpleEase : ITween
    {
        private float ease;

        /// <summary>
        /// トゥイーンに時間を適用させる割合
        /// -1.0 ～ 1.0
        /// </summary>
        public float Ease
        {
            get { return ease; }
            // Values outside the range are clamped, so 3 becomes 1. The default of 0 gives linear
            // motion.
            set
            {
                ease = value;
                if (ease < -1)
                {
                    ease = -1;
                }
                else if (ease > 1)
                {
                    ease = 1;
                }
            }
        }

        #region ITween メンバ

        public float GetValue(float time, float begin, float change, float duration)
        {
            // Ease is passed as the single extra argument, so EasePercent always finds a value at
            // percent[0].
            return Quadratic.EasePercent(time, begin, change, duration, Ease);
        }

        #endregion
    }
}
