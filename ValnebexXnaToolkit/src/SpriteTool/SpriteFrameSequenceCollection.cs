using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Valnebex.Xna.Toolkit.SpriteTool
{
    /// <summary>
    /// Represents a sprite frame sequence collection.
    /// </summary>
    public sealed class SpriteFrameSequenceCollection : ReadOnlyCollection<SpriteFrameSequence>
    {
        internal SpriteFrameSequenceCollection(SpriteFrameSequence[] sequences)
            : base(sequences)
        {
        }

        /// <summary>
        /// Gets a value that indicates whether the sprite sequence collection contains an item with the specified name.
        /// </summary>
        /// <param name="name">The name of the sequence to search for.</param>
        /// <param name="value">When this method returns, contains the sequence with the specified name if one was found; otherwise, null.</param>
        /// <returns>true if the sprite sequence collection contains an item with the specified name; otherwise, false.</returns>
        public bool TryGetValue(string name, out SpriteFrameSequence value)
        {
            // Null and empty names both throw ArgumentNullException.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }

            int iCount = Items.Count;

            for (int i = 0; i < iCount; i++)
            {
                SpriteFrameSequence item = Items[i];

                // Case-sensitive ordinal match; with duplicate names the first one wins.
                if (string.Compare(item.Name, name, StringComparison.Ordinal) == 0)
                {
                    value = item;
                    return true;
                }
            }

            value = null;
            return false;
        }

        /// <summary>
        /// Gets the <see cref="SpriteFrameSequence"/> with the specified name.
        /// </summary>
        public SpriteFrameSequence this[string name]
        {
            get
            {
                SpriteFrameSequence value;
                if (!TryGetValue(name, out value))
                {
                    // Use TryGetValue where a missing name is expected.
                    throw new KeyNotFoundException();
                }

                return value;
            }
        }
    }
}
