/*
 * Elastic easing curves that oscillate with an exponentially growing or decaying sine. The
 * optional extra arguments give the amplitude a and the period p. A zero or missing p defaults to
 * 0.3d, or 0.45d for EaseInOut. An a that is zero or below |c| is replaced by c, with the phase
 * shift s set to p/4. Each method returns b or b + c exactly at its ends before doing any
 * trigonometry.
 */
using System;

namespace Valnebex.Xna.Toolkit.Tweening.Easing
{
    /// <summary>
    /// 次の変化を用いて、0.0～1.0までイージングを行う
    /// c = end - start
    /// </summary>
    public static class Elastic
    {
        public static float EaseIn(float t,float b,float c,float d, params float[] amplitudeAndPeriod)
        {

            // The end checks use exact float equality, so only a t of exactly 0 or exactly d takes
            // these shortcuts.
            if ( t==0 ) 
                return b;  
            if (( t /= d )==1 ) 
                return b+c;

            float a = 0;
            float p = 0;
            if (amplitudeAndPeriod != null)
            {
                if (amplitudeAndPeriod.Length >= 1)
                {
                    a = amplitudeAndPeriod[0];
                }
                if (amplitudeAndPeriod.Length >= 2)
                {
                    p = amplitudeAndPeriod[1];
                }
            }

            if (p == 0) 
                p = d * 0.3f;

            float s;
            // A larger amplitude shifts the phase by asin(c/a) scaled to the period. At the end
            // this gives a*sin(asin(c/a)) = c, so the curve still reaches b + c; in the p/4 case
            // it gives a*sin(π/2) = c.
            if ((a == 0) || (a < Math.Abs(c)))
            {
                a = c;
                s = p / 4;
            }
            else
            {
                s = (float)((p / (2 * Math.PI)) * Math.Asin(c / a));
            }

            // After t -= 1 the exponent runs from -10 at the start to 0 at the end, so the swing
            // grows from about a/1024 to a.
            return -((float)(a * Math.Pow(2, 10 * (t -= 1)) * Math.Sin((t * d - s) * (2 * Math.PI) / p))) + b;
        }

        public static float EaseOut(float t, float b, float c, float d, params float[] amplitudeAndPeriod)
        {
            if (t == 0) 
                return b;
            if ((t /= d) == 1) 
                return b + c;

            float a = 0;
            float p = 0;
            if (amplitudeAndPeriod != null)
            {
                if (amplitudeAndPeriod.Length >= 1)
                {
                    a = amplitudeAndPeriod[0];
                }
                if (amplitudeAndPeriod.Length >= 2)
                {
                    p = amplitudeAndPeriod[1];
                }
            }

            if (p == 0)
                p = d * 0.3f;

            float s;
            if ((a == 0) || (a < Math.Abs(c)))
            {
                a = c;
                s = p / 4;
            }
            else
            {
                s = (float)(p / (2 * Math.PI) * Math.Asin(c / a));
            }    

            // 2^(-10t) shrinks the swing from a to about a/1024 while the value oscillates around
            // b + c.
            return (float)(a * Math.Pow(2, -10 * t) * Math.Sin((t * d - s) * (2 * Math.PI) / p) + c + b);
        }

        public static float EaseInOut(float t,float b,float c,float d, params float[] amplitudeAndPeriod)
        {
            if (t == 0) 
                return b;
            // From here on t is measured in half-durations, so the value 2 means t was equal to d.
            if ((t /= d / 2) == 2) 
                return b + c;

            float a = 0;
            float p = 0;
            if (amplitudeAndPeriod != null)
            {
                if (amplitudeAndPeriod.Length >= 1)
                {
                    a = amplitudeAndPeriod[0];
                }
                if (amplitudeAndPeriod.Length >= 2)
                {
                    p = amplitudeAndPeriod[1];
                }
            }

            if (p == 0)
                p = d * 0.45000002f;

            float s;
            if ((a == 0) || (a < Math.Abs(c)))
            {
                a = c;
                s = p / 4;
            }
            else
            {
                s = (float)(p / (2 * Math.PI) * Math.Asin(c / a));
            }

            // The first half is a growing oscillation around b scaled by -0.5. The second half is
            // a decaying oscillation around b + c scaled by 0.5.
            if (t < 1)
            {
                return -.5f * (float)(a * Math.Pow(2, 10 * (t -= 1)) * Math.Sin((t * d - s) * (2 * Math.PI) / p)) + b;
            }
            return (float)(a * Math.Pow(2, -10 * (t -= 1)) * Math.Sin((t * d - s) * (2 * Math.PI) / p) * .5 + c + b);
        }
    }
}
