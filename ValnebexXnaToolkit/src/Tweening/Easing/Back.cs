/*
 * Back easing curves, which dip below the start or run past the end before settling. Each takes
 * time t, begin b, change c and duration d, and an optional first extra argument overrides the
 * overshoot s.
 */
namespace Valnebex.Xna.Toolkit.Tweening.Easing
{
    /// <summary>
    /// 次の変化を用いて、0.0～1.0までイージングを行う
    /// c = end - start
    /// </summary>
    public static class Back
    {
        public const float DefaultOvershoot = 1.70158f;

        /// <summary>
        /// Example with the default s: t/d = 0.5 gives 0.25 * (2.70158*0.5 - 1.70158) ≈ -0.088, so
        /// the value is b - 0.088c, below the start; t = d returns b + c.
        /// </summary>
        public static float EaseIn(float t, float b, float c, float d, params float[] overshoot)
        {
            float s;
            if (overshoot == null || overshoot.Length == 0)
            {
                s = DefaultOvershoot;
            }
            else
            {
                s = overshoot[0];
            }

            return c * (t /= d) * t * ((s + 1) * t - s) + b;
        }

        public static float EaseOut(float t, float b, float c, float d, params float[] overshoot)
        {
            float s;
            if (overshoot.Length == 0)
            {
                s = DefaultOvershoot;
            }
            else
            {
                s = overshoot[0];
            }

            return c * ((t = t / d - 1) * t * ((s + 1) * t + s) + 1) + b;
        }
        /// <summary>
        /// The overshoot is scaled by 1.525 before use. Only one branch runs, so s is scaled once.
        /// The ease-in half covers t up to d/2 and the ease-out half covers the rest, and they meet
        /// at b + c/2.
        /// </summary>
        public static float EaseInOut(float t, float b, float c, float d, params float[] overshoot)
        {
            float s;
            if (overshoot.Length == 0)
            {
                s = DefaultOvershoot;
            }
            else
            {
                s = overshoot[0];
            }

            if ((t = t / (d / 2)) < 1)
                return c / 2 * (t * t * (((s *= (1.525f)) + 1) * t - s)) + b;
            return c / 2 * ((t -= 2) * t * (((s *= (1.525f)) + 1) * t + s) + 2) + b;
        }
    }
}
