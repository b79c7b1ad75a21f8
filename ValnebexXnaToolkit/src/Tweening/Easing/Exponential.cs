/*
 * Exponential easing curves built on powers of two of the normalized time; the extra arguments are
 * ignored. Because 2^(-10) is not zero, the ends are pinned explicitly. EaseIn returns b at t = 0,
 * EaseOut returns b + c at t = d, and EaseInOut does both.
 */
using System;

namespace Valnebex.Xna.Toolkit.Tweening.Easing
{
    /// <summary>
    /// 次の変化を用いて、0.0～1.0までイージングを行う
    /// c = end - start
    /// </summary>
    public static class Exponential
    {
        public static float EaseIn(float t,float b,float c,float d, params float[] noneOptions)
        {
            return (t == 0) ? b : c * (float)Math.Pow(2, 10 * (t / d - 1)) + b;
        }

        public static float EaseOut(float t,float b,float c,float d, params float[] noneOptions)
        {
            return (t == d) ? b + c : c * (float)(-Math.Pow(2,-10 * t / d) + 1) + b;
        }

        public static float EaseInOut(float t,float b,float c,float d, params float[] noneOptions)
        {
            if (t == 0) 
                return b;
            if (t == d) 
                return b + c;
            if ((t /= d / 2) < 1) 
                return c / 2 * (float)Math.Pow(2, 10 * (t - 1)) + b;
            // --t shifts the second half so its exponent starts at 0 at the midpoint, where the
            // value is b + c/2.
            return c / 2 * (float)(-Math.Pow(2, -10 * --t) + 2) + b;
        }
    }
}
