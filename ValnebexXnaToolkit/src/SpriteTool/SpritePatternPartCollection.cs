/*
 * Read-only list of a pattern's parts, which only the assembly can build from an array.
 */
using System.Collections.ObjectModel;

namespace Valnebex.Xna.Toolkit.SpriteTool
{
    public sealed class SpritePatternPartCollection : ReadOnlyCollection<SpritePatternPart>
    {
        internal SpritePatternPartCollection(SpritePatternPart[] parts) : base(parts)
        {
        }
    }
}
