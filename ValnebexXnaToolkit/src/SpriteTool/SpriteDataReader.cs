/*
 * Hooks SpriteData into content loading, passing the asset's directory so texture names resolve
 * relative to the sprite.
 */
using System.IO;
using Microsoft.Xna.Framework.Content;

namespace Valnebex.Xna.Toolkit.SpriteTool
{
    class SpriteDataReader : ContentTypeReader<SpriteData>
    {
        protected override SpriteData Read(ContentReader input, SpriteData existingInstance)
        {
            return SpriteData.Read(input, Path.GetDirectoryName(input.AssetName));
        }
    }
}
