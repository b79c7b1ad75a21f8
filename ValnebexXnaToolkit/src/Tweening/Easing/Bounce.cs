/*
 * Bounce easing built from four parabolic arcs. EaseOut does the work, and EaseIn mirrors it in
 * both time and value. EaseInOut runs EaseIn over the first half and EaseOut over the second, each
 * at half size. The extra arguments are ignored.
 */
namespace Valnebex.Xna.Toolkit.Tweening.Easing
{
    /// <summary>
    /// 次の変化を用いて、0.0～1.0までイージングを行う
    /// c = end - start
    /// </summary>
    public static class Bounce
    {
        public static float EaseIn(float t, float b, float c, float d, params float[] noneOptions)
        {
            return c - Bounce.EaseOut(d - t, 0, c, d) + b;
        }

        /// <summary>
        /// t/d selects one of four arcs, split at 1/2.75, 2/2.75 and 2.5/2.75. Each later arc rises
        /// from a higher floor of 0.75, 0.9375 or 0.984375 of c, and t/d = 1 lands exactly on b +
        /// c.
        /// </summary>
        public static float EaseOut(float t, float b, float c, float d, params float[] noneOptions)
        {
            if ((t /= d) < (1 / 2.75))
            {
                return c * (7.5625f * t * t) + b;
            }
            else if (t < (2 / 2.75))
            {
                return c * (7.5625f * (t -= (1.5f / 2.75f)) * t + .75f) + b;
            }
            else if (t < (2.5 / 2.75))
            {
                return c * (7.5625f * (t -= (2.25f / 2.75f)) * t + .9375f) + b;
            }
            else
            {
                return c * (7.5625f * (t -= (2.625f / 2.75f)) * t + .984375f) + b;
            }
        }

        public static float EaseInOut(float t, float b, float c, float d, params float[] noneOptions)
        {
            if (t < d / 2)
            {
                return Bounce.EaseIn(t * 2, 0, c, d) * .5f + b;
            }
            else
            {
                return Bounce.EaseOut(t * 2 - d, 0, c, d) * .5f + c * .5f + b;
            }
        }
    }
}
