/*
 * Read-only list of sprite patterns that can also be looked up by name. Lookup is a linear,
 * ordinal, case-sensitive scan, so when names repeat the first pattern in list order wins.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Valnebex.Xna.Toolkit.SpriteTool
{
    public sealed class SpritePatternCollection : ReadOnlyCollection<SpritePattern>
    {
        /// <summary>
        /// Throws KeyNotFoundException where TryGetValue reports no match; a null or empty name
        /// still throws ArgumentNullException from TryGetValue.
        /// </summary>
        public SpritePattern this[string name]
        { 
            get
            {
                SpritePattern result;
                if (TryGetValue(name, out result) == false)
                    throw new KeyNotFoundException();
                return result;
            }
        }

        internal SpritePatternCollection(SpritePattern[] patterns) : base(patterns)
        {
        }

        /// <summary>
        /// An empty name is rejected with ArgumentNullException, the same as null. Each lookup
        /// walks Items from index 0, so its cost grows with the count.
        /// </summary>
        public bool TryGetValue(string name, out SpritePattern value)
        {
            if (String.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            var count = Items.Count;
            for (int i = 0; i < count; ++i)
            {
                var item = Items[i];
                if (String.Compare(item.Name, name, StringComparison.Ordinal) == 0)
                {
                    value = item;
                    return true;
                }
            }
            value = null;
            return false;
        }
    }
}
