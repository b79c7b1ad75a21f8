/*
 * Quadratic easing curves, plus EasePercent, a blend whose first extra argument p in [-1, 1] moves
 * the curve from ease-in (negative) through linear (zero) to ease-out (positive).
 */
namespace Valnebex.Xna.Toolkit.Tweening.Easing
{
    /// <summary>
    /// 次の変化を用いて、0.0～1.0までイージングを行う
    /// c = end - start
    /// </summary>
    public static class Quadratic
    {
        public static float EaseIn(float t,float b,float c,float d, params float[] noneOptions)
        {
            return c * (t /= d) * t + b;
        }

        public static float EaseOut(float t,float b,float c,float d, params float[] noneOptions)
        {
            return -c * (t /= d) * (t - 2) + b;
        }

        public static float EaseInOut(float t,float b,float c,float d, params float[] noneOptions)
        {
            if ((t /= d / 2) < 1) 
                return c / 2 * t * t + b;
            return -c / 2 * ((--t) * (t - 2) - 1) + b;
        }

        /// <summary>
        /// Returns NaN for a non-positive duration and clamps t to the ends. With p = 1 and t/d =
        /// 0.5: 0.5 * (1.5*1 + 0) = 0.75, giving b + 0.75c, the same as EaseOut. With p = -1: 0.5 *
        /// 0.5 = 0.25, the same as EaseIn.
        /// </summary>
        public static float EasePercent(float t, float b, float c, float d, params float[] percent)
        {
            if (d <= 0)
                return float.NaN;
            if (t <= 0)
                return b;
            if (t >= d)
                return b + c;

            float p = percent[0];
            if (p == 0)
            {
                // 線形補間
                return c * (t / d) + b;
            }

            // ペルセントに上限下限を設定
            if (p > 1)
                p = 1;
            else if (p < -1)
                p = -1;

            if (p < 0)
            {
                // -1.0<p<0
                return c * (t /= d) * (t * (-p) + (1 + p)) + b;
            }
            else
            {
                // 0<p<1
                return c * (t /= d) * ((2 - t) * p + (1 - p)) + b;
            }

        }
    }
}
