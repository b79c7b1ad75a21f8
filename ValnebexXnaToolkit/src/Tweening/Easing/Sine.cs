/*
 * Sinusoidal easing curves over t/d: EaseIn uses a quarter cosine, EaseOut a quarter sine and
 * EaseInOut a half cosine. EaseInOut at t = d/2 gives b + c/2. The extra arguments are ignored.
 */
using System;

namespace Valnebex.Xna.Toolkit.Tweening.Easing
{
    /// <summary>
    /// 次の変化を用いて、0.0～1.0までイージングを行う
    /// c = end - start
    /// </summary>
    public static class Sine
    {
        public static float EaseIn(float t,float b,float c,float d, params float[] noneOptions)
        {
            return -c * (float)Math.Cos(t / d * (Math.PI / 2)) + c + b;
        }

        public static float EaseOut(float t,float b,float c,float d, params float[] noneOptions)
        {
            return c * (float)Math.Sin(t / d * (Math.PI / 2)) + b;
        }

        public static float EaseInOut(float t,float b,float c,float d, params float[] noneOptions)
        {
            return -c / 2 * ((float)Math.Cos(Math.PI * t / d) - 1) + b;
        }
    }
}
