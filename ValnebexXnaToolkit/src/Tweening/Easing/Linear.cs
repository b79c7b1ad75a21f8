/*
 * Linear interpolation under each of the easing names: every method returns b + c·t/d. For
 * example, t = 1, d = 4, b = 10 and c = 20 give 15. The extra arguments are ignored, and nothing
 * clamps t to [0, d].
 */
namespace Valnebex.Xna.Toolkit.Tweening.Easing
{
    /// <summary>
    /// 次の変化を用いて、0.0～1.0までイージングを行う
    /// c = end - start
    /// </summary>
    public static class Linear
    {
        public static float EaseNone(float t,float b,float c,float d, params float[] noneOptions)
        {
            return c * t / d + b;
        }

        public static float EaseIn(float t,float b,float c,float d, params float[] noneOptions)
        {
            return c * t / d + b;
        }

        public static float EaseOut(float t,float b,float c,float d, params float[] noneOptions)
        {
            return c * t / d + b;
        }

        public static float EaseInOut(float t,float b,float c,float d, params float[] noneOptions)
        {
            return c * t / d + b;
        }
    }
}
