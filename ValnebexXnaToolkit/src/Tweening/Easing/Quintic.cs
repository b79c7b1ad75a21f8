/*
 * Quintic easing curves on the fifth power of t/d. EaseIn at t/d = 0.5 gives b + 0.03125c, and
 * EaseInOut joins its two halves at b + c/2. The extra arguments are ignored.
 */
namespace Valnebex.Xna.Toolkit.Tweening.Easing
{
    /// <summary>
    /// 次の変化を用いて、0.0～1.0までイージングを行う
    /// c = end - start
    /// </summary>
    public static class Quintic
    {
        public static float EaseIn(float t,float b,float c,float d, params float[] noneOptions)
        {
            return c * (t /= d) * t * t * t * t + b;
        }

        public static float EaseOut(float t,float b,float c,float d, params float[] noneOptions)
        {
            return c * ((t = t / d - 1) * t * t * t * t + 1) + b;
        }

        public static float EaseInOut(float t,float b,float c,float d, params float[] noneOptions)
        {
            if ((t /= d / 2) < 1) return c / 2 * t * t * t * t * t + b;
            return c / 2 * ((t -= 2) * t * t * t * t + 2) + b;
        }
    }
}
