/*
 * Circular easing curves that follow a quarter circle by taking Math.Sqrt of 1 minus the squared
 * normalized time; the extra arguments are ignored. For t outside [0, d] the argument of the
 * square root goes negative and the result is NaN.
 */
using System;

namespace Valnebex.Xna.Toolkit.Tweening.Easing
{
    /// <summary>
    /// 次の変化を用いて、0.0～1.0までイージングを行う
    /// c = end - start
    /// </summary>
    public static class Circular
    {
        public static float EaseIn(float t, float b, float c, float d, params float[] noneOptions)
        {
            return -c * ((float)Math.Sqrt(1 - (t /= d) * t) - 1) + b;
        }

        public static float EaseOut(float t, float b, float c, float d, params float[] noneOptions)
        {
            return c * (float)Math.Sqrt(1 - (t = t / d - 1) * t) + b;
        }

        /// <summary>
        /// The two halves meet at t = d/2 with the value b + c/2.
        /// </summary>
        public static float EaseInOut(float t, float b, float c, float d, params float[] noneOptions)
        {
            if ((t /= d / 2) < 1) 
                return -c / 2 * ((float)Math.Sqrt(1 - t * t) - 1) + b;
            return c / 2 * ((float)Math.Sqrt(1 - (t -= 2) * t) + 1) + b;
        }
    }
}
