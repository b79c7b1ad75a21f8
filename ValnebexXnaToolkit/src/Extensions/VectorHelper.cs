using System;
using Microsoft.Xna.Framework;

namespace Valnebex.Xna.Extensions
{
    public static class VectorHelper
    {
        /// <summary>
        /// The unit vector at the given angle in radians, (cos, sin): -PiOver2 points up on screen.
        /// </summary>
        public static Vector2 CreateFromAngle(float angle)
        {
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }
    }
}
