/*
 * Gives a base for types that expose one lazily created, shared instance of T through the static
 * Instance property, built by reflection on first access.
 */
using System.Reflection;

namespace Valnebex.Xna.Toolkit.Utilities
{
    public abstract class Singleton<T> where T : class
    {
        #region Fields

        private static object syncRoot = new object();
        /// <summary>
        /// Volatile so a thread that reads this outside the lock sees the fully assigned instance.
        /// </summary>
        private static volatile T thisInstance = null;

        #endregion

        #region Properties

        public static T Instance
        {
            get 
            {
                // This is a 'double-check lock.'
                if (thisInstance == null)
                {
                    lock (syncRoot)
                    {
                        // Checked again inside the lock because another thread may have created
                        // the instance while this one waited.
                        if (thisInstance == null)
                        {
                            ConstructorInfo info = typeof(T).GetConstructor(
                                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public,
                                null,
                                new System.Type[] { },
                                null);
                            thisInstance = info.Invoke(null) as T;
                        }
                    }
                }
                return thisInstance; 
            }
        }

        #endregion
    }
}
