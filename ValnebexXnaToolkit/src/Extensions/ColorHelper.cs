using System;
using Microsoft.Xna.Framework;

namespace Valnebex.Xna.Extensions
{
    public static class ColorHelper
    {
        /// <summary>
        /// Converts hue, saturation and value (X, Y, Z, each 0..1) to a colour with the given alpha.
        /// A hue of 1 is a full turn, so hues outside 0..1 wrap round.
        /// </summary>
        public static Color HsvToColor(this Vector3 hsv, float alpha)
        {
            float h = (hsv.X - (float)Math.Floor(hsv.X)) * 6f;
            float s = hsv.Y, v = hsv.Z;
            int sector = (int)h % 6;
            float f = h - (float)Math.Floor(h);
            float p = v * (1 - s), q = v * (1 - s * f), t = v * (1 - s * (1 - f));
            switch (sector)
            {
                case 0: return new Color(v, t, p, alpha);
                case 1: return new Color(q, v, p, alpha);
                case 2: return new Color(p, v, t, alpha);
                case 3: return new Color(p, q, v, alpha);
                case 4: return new Color(t, p, v, alpha);
                default: return new Color(v, p, q, alpha);
            }
        }
    }
}
