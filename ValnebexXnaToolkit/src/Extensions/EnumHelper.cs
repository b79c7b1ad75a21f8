using System;

namespace Valnebex.Xna.Extensions
{
    public static class EnumHelper
    {
        /// <summary>
        /// Every value of the enum, in value order.
        /// </summary>
        public static T[] GetValues<T>() where T : struct, Enum
        {
            return Enum.GetValues<T>();
        }
    }
}
